/*
 * Declares the client calls for exchanging data with the backend. All but the three stack-entity
 * builders return a Task, and most wrap their payload in a DataResult of a down DTO. List fetches
 * take a page number, often with a nullable last-updated date, a search text or a limite. The
 * offer confirmation, Ceretrace step and Ceretrace user form sends each have a synchronous twin
 * that takes the same arguments and builds a DataTransferStackItemEntity instead of sending.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Calnorex.Dorvenia.Commons.Enums;
using Calnorex.Dorvenia.Model.BusinessModel;
using Calnorex.Dorvenia.Model.DTOs.Down;
using Calnorex.Dorvenia.Model.Entities;
using Calnorex.Dorvenia.Model.EntityWrappers;

namespace Calnorex.Dorvenia.Services.Interfaces
{
    public interface IRequestService
    {
        Task<DataResult<LoginDownDto>> Login(string login, string password);
        /// <summary>
        /// Returns a plain bool, as does ReinitializeLogin, so callers get only a success flag and
        /// no DataResult payload.
        /// </summary>
        Task<bool> ReintializePassword(LoginRecoveryBusinessModel parameter);
        Task<bool> ReinitializeLogin(LoginRecoveryBusinessModel parameter);
        Task<DataResult<RoleIdentificationDownDto>> GetUserRoleAndPermissions();
        /// <summary>
        /// Returns the enum directly, not wrapped in a DataResult, and is keyed by the version and
        /// environment strings passed in.
        /// </summary>
        Task<AppMajStateEnum> GetAppMajState(string version, string environment);
        /// <summary>
        /// The qualified name resolves to the Model.DTOs namespace rather than the imported
        /// Model.DTOs.Down one.
        /// </summary>
        Task<DataResult<Model.DTOs.ReferenceUpdatesDownDto>> GetReferencesUpdates();
        Task<DataResult<ReferencesDownDto>> GetReferences(ReferenceType type, int page, DateTime? lastUpdated, string searchText = null);
        Task<DataResult<ReferencesAgriDownDto>> GetAgriReferences(AgriReferenceType type, int page, DateTime? lastUpdated, string searchText = null);
        Task<DataResult<ReferencesQuotationDownDto>> GetReferencesQuotation(int page, DateTime? lastUpdated);
        Task<DataResult<ReferencesAgriParcelleDownDto>> GetAgriParcelleReferences(int page, string searchText, DateTime? lastUpdated);
        Task<DataResult<ReferencesProductDownDto>> GetProductReferences(int page, DateTime? lastUpdated);
        /// <summary>
        /// Because limite and companyId default to null, callers that pass only page and
        /// lastUpdated still compile.
        /// </summary>
        Task<DataResult<CompaniesDownDto>> GetCompanies(int page, DateTime? lastUpdated, int? limite = null, long? companyId = null);
        Task<DataResult<MyDatasDownDto>> GetMyData(DateTime? lastUpdated);
        Task<DataResult<HomePageDownDto>> GetHomePage(DateTime? lastUpdated);
        Task<DataResult<ImageFileDownDto>> DownloadFile(long idDoc, DocumentTypeEnum docType);
        Task<DataResult<DeliveriesDownDto>> GetTcDeliveries(int page, DateTime? lastUpdate, int? limite = null);
        Task<DataResult<DeliveriesDownDto>> GetAgriDeliveries(int page, DateTime? lastUpdate, int? harvestYear = null, int? limite = null);
        Task<DataResult<DeliveriesSummaryDownDto>> GetDeliveriesSummary(DateTime? lastUpdate, int harvestYear);
        Task<DataResult<QuotationsDetailDownDto>> GetQuotations(DateTime? lastUpdated, int page, string id = null);
        Task<DataResult<OffersDownDto>> GetOffers(DateTime? lastUpdated, int page, int? harvestYear = null, int? limite = null);
        Task<DataResult<OfferDetailsDownDto>> GetOfferDetails(long offerId, long typeId, long actionId, long companyId);
        Task<DataResult<OfferValidationDownDto>> SendOfferPostValidation(OfferDetailsWrapper offer, long? companyId, long actionId, long? objectifId = null);
        /// <summary>
        /// Unlike SendOfferPostValidation, it also takes the checkbox wrappers and returns only a
        /// string payload.
        /// </summary>
        Task<DataResult<string>> SendOfferConfirmation(OfferDetailsWrapper offer, long? companyId, long actionId, IEnumerable<OfferValidationCheckboxWrapper> checkbox, long? objectifId = null);

        /// <summary>
        /// Takes the same arguments as SendOfferConfirmation, plus optional success and failure
        /// notification texts. It returns the stack entity synchronously rather than a Task.
        /// </summary>
        DataTransferStackItemEntity GetOfferStackEntity(OfferDetailsWrapper offer, long? companyId, long actionId,
            IEnumerable<OfferValidationCheckboxWrapper> checkbox, string notificationSuccess = null,
            string notificationFail = null, long? objectifId = null);
        Task<DataResult<ContractsDownDto>> GetContracts(int? harvestYear, DateTime? lastUpdated, int page, int? limite = null);
        Task<DataResult<ContractsDownDto>> GetContractsTC(DateTime? lastUpdated, int page, int? limite = null);
        Task<DataResult<OperationsDownDto>> GetOperationTerme(int page, int harvestYear, DateTime? lastUpdate, int? limite = null);
        Task<DataResult<PricesDownDto>> GetPrices(int page);
        Task<DataResult<MargeDownDto>> GetMarges();
        Task<DataResult<CeretraceDownDto>> GetBL(int harvestYear);
        Task<DataResult<CeretraceDownDto>> SendBL(int stepNumber, CeretraceWrapper ceretrace, bool isConfirmation);
        /// <summary>
        /// Shares its stepNumber, ceretrace and isConfirmation parameters with SendBL but builds a
        /// stack entity instead.
        /// </summary>
        DataTransferStackItemEntity GetCeretraceStackEntity(int stepNumber, CeretraceWrapper ceretrace, bool isConfirmation);
        Task<DataResult<ReferencesDownDto>> GetVarietes(int page, string searchText, long? idCulture, long? idSousFiliere);
        Task<DataResult<CeretraceUserDownDto>> GetCeretraceUserForm();
        Task<DataResult<string>> SendCeretraceUserForm(IEnumerable<FormViewWrapper> elements);
        /// <summary>
        /// Synchronous counterpart of SendCeretraceUserForm, with optional notification texts
        /// added.
        /// </summary>
        DataTransferStackItemEntity GetCeretraceUserStackEntity(IEnumerable<FormViewWrapper> elements, string notificationSuccess = null,
           string notificationFail = null);
        Task<DataResult<CardsDownDto>> GetMarketInfos(DateTime? lastUpdated, int page);
    }
}
