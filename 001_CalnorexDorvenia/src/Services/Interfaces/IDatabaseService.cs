/*
 * Declares the local database layer that stores down DTOs and serves their data back. Most data
 * areas follow one pattern: a Get…LastUpdateDate that returns a nullable date, a Set… that stores
 * a down DTO and returns a bool, Get… queries that read the stored entities, and a Truncate… for
 * the same area. Several areas are split by harvest year, reference type or card type. The
 * Ceretrace form calls work on CeretraceWrapper objects.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Calnorex.Dorvenia.Commons.Enums;
using Calnorex.Dorvenia.Model.DTOs.Down;
using Calnorex.Dorvenia.Model.EntityWrappers;
using Calnorex.Dorvenia.Model.Entities;
using Microsoft.AppCenter.Analytics;
using PageUpX.DataAccess.SQLite;

namespace Calnorex.Dorvenia.Services.Interfaces
{
	public interface IDatabaseService
	{
        /// <summary>
        /// Takes the login DTO together with the password in its encrypted form, which
        /// GetUserEncryptedPassword returns separately from GetUser.
        /// </summary>
        Task<bool> SetUser(LoginDownDto dto, string encryptedPassword);

        Task<UserEntity> GetUser();

        Task<string> GetUserEncryptedPassword();

        /// <summary>
        /// Role and permissions are stored from the same role identification DTO, through two
        /// separate calls.
        /// </summary>
        Task<bool> SetUserRole(RoleIdentificationDownDto dto);

        Task<bool> SetUserPermissions(RoleIdentificationDownDto dto);

		/// <summary>
		/// This is the only synchronous member, so it can be checked without awaiting.
		/// </summary>
		bool IsTokenValide();

        /// <summary>
        /// Each ReferenceType has its own last-update date, set call and truncate call.
        /// </summary>
        Task<DateTime?> GetReferencesLastUpdateDate(ReferenceType type);

		Task<bool> SetReferences(ReferenceType type, ReferencesDownDto dto);

		/// <summary>
		/// Looks up one action's name by its long id, while GetActions returns the whole list.
		/// </summary>
		Task<string> GetActionName(long id);

    	Task<IEnumerable<ReferenceEntity>> GetActions();

        /// <summary>
        /// Product references have their own date, set and truncate calls, separate from the typed
        /// references.
        /// </summary>
        Task<DateTime?> GetProductReferencesLastUpdateDate();

		Task<IEnumerable<ReferenceProductEntity>> GetProductReferences();

		Task<bool> SetProductReferences(ReferencesProductDownDto dto);

        /// <summary>
        /// Communes are read back as agri reference entities.
        /// </summary>
        Task<IEnumerable<ReferenceAgriEntity>> GetCommunes();

        Task<DateTime?> GetReferencesQuotationLastUpdateDate();

        Task<bool> SetReferencesQuotation(ReferencesQuotationDownDto dto);

        /// <summary>
        /// Agri references are keyed by AgriReferenceType, in the same way as the typed references
        /// above.
        /// </summary>
        Task<DateTime?> GetAgriReferencesLastUpdateDate(AgriReferenceType type);

        Task<bool> SetAgriReferences(AgriReferenceType type, ReferencesAgriDownDto dto);

        /// <summary>
        /// Refreshes references that depend on the given parent, or on none when calnorexId is null.
        /// </summary>
        Task UpdateSecondaryAgriReferences(AgriReferenceType type, long? calnorexId);

        /// <summary>
        /// Parcelle references are a separate agri area with their own date, set and truncate
        /// calls.
        /// </summary>
        Task<DateTime?> GetAgriParcelleReferencesLastUpdateDate();

        Task<bool> SetAgriParcelleReferences(ReferencesAgriParcelleDownDto dto);

        /// <summary>
        /// MyDatas is stored from its DTO and read back through GetMyData as card entities.
        /// </summary>
        Task<DateTime?> GetMyDatasLastUpdateDate();

        Task<bool> SetMyDatas(MyDatasDownDto dto);

        Task<IEnumerable<CardEntity>> GetMyData();

		/// <summary>
		/// harvestYear is optional and defaults to null, as it does in GetContracts and
		/// GetContractsLastUpdate.
		/// </summary>
		Task<bool> IsContractAvailable(int? harvestYear = null);

        Task<DateTime?> GetCompaniesLastUpdateDate();

        Task<bool> SetCompanies(CompaniesDownDto dto);

        Task<IEnumerable<CompanyEntityWrapper>> GetCompanies();

        /// <summary>
        /// The overload that takes a companyId still returns a sequence, not a single wrapper.
        /// </summary>
        Task<IEnumerable<CompanyEntityWrapper>> GetCompanies(long companyId);

        Task<IEnumerable<ContactEntity>> GetCompanyContacts(long companyId);

        Task<IEnumerable<SiteEntity>> GetCompanySites(long companyId);

        /// <summary>
        /// Returns the companies as a dictionary keyed by long id, with string values.
        /// </summary>
        Task<Dictionary<long, string>> GetIndexedCompanies();

        Task<DateTime?> GetHomePageLastUpdateDate();

        Task<bool> SetHomePage(HomePageDownDto item2);

        Task<IEnumerable<HomeCardEntity>> GetHomeCards();

		Task<IEnumerable<QuotationEntity>> GetQuotations();

        Task<IEnumerable<CardHomeGenericEntity>> GetGenerics();

        Task<IEnumerable<ImageEntity>> GetImages();

		Task<bool> InsertImages(List<ImageFileDownDto> images);

	    /// <summary>
	    /// TC and Agri deliveries share the same down DTO type, and both are read back as base
	    /// delivery entities.
	    /// </summary>
	    Task<bool> SetDeliveriesTC(DeliveriesDownDto deliveries);

        Task<bool> SetDeliveriesAgri(DeliveriesDownDto deliveries);

		Task<IEnumerable<BaseDeliveryEntity>> GetDeliveriesTC();

        Task<IEnumerable<BaseDeliveryEntity>> GetDeliveriesAgri();

		Task<IEnumerable<ReferenceEntity>> GetCultures();

        Task<DateTime?> GetDeliveriesTCLastUpdateDate();

		/// <summary>
		/// Unlike the TC date, the Agri and summary delivery dates are requested per harvest year.
		/// </summary>
		Task<DateTime?> GetDeliveriesAgriLastUpdateDate(int harvestYear);

        Task<DateTime?> GetSummaryDeliveriesLastUpdateDate(int harvestYear);

        Task<bool> SetSummaryDeliveries(DeliveriesSummaryDownDto deliveries);

        Task<IEnumerable<SummaryCardEntity>> GetSummaryDeliveries(int harvestYear);

        /// <summary>
        /// Unlike most areas, marges have no last-update date or truncate call in this interface.
        /// </summary>
        Task<bool> SetMarges(MargeDownDto dto);

        Task<IEnumerable<MargeEntity>> GetMarges();
        Task<DateTime?> GetPricesLastUpdateDate();

        Task<bool> SetPrices(PricesDownDto dto);

        Task<IEnumerable<PricesEntity>> GetPrices();

		Task<bool> CleanAll();

        Task<bool> IsFolderAvailable();

        Task<DateTime?> GetQuotationsDetailLastUpdateDate();

        /// <summary>
        /// The history date is requested per quotation id, while the detail date covers all
        /// quotations.
        /// </summary>
        Task<DateTime?> GetQuotationsDetailHistoryLastUpdateDate(string idQuotation);

        Task<IEnumerable<QuotationDetailEntity>> GetQuotationDetails();

        Task<bool> SetQuotationsDetail(QuotationsDetailDownDto dto);

        /// <summary>
        /// History is stored from the same DTO type as the details.
        /// </summary>
        Task<bool> SetQuotationsDetailHistory(QuotationsDetailDownDto dto);

        Task<IEnumerable<QuotationDetailHistoryEntity>> GetQuotationDetailsHistory(string quotationId);

        /// <summary>
        /// The offers date is per harvest year, and GetOffers has an overload filtered by culture
        /// id and harvest year.
        /// </summary>
        Task<DateTime?> GetOffersLastUpdateDate(int harvestYear);
        Task<bool> SetOffers(OffersDownDto dto);

        Task<IEnumerable<OfferCultureEntityWrapper>> GetOffers();

        Task<IEnumerable<OfferCultureEntityWrapper>> GetOffers(long cultureId, int harvestYear);

        /// <summary>
        /// Offer groups are keyed by a string offer id, while offer details use a long id.
        /// </summary>
        Task<IEnumerable<OfferGroupEntityWrapper>> GetOffergroups(string offerId);

        Task<bool> SetOfferDetails(OfferDetailsDownDto dto);
        
        Task<bool> IsOfferDetailsAvailable(long offerId);

        Task<OfferDetailsWrapper> GetOfferDetails(long offerId);

        /// <summary>
        /// A contract and an operation can each be mapped, by string id, to an offer group item
        /// wrapper.
        /// </summary>
        Task<OfferGroupItemEntityWrapper> GetContractToOfferWrapper(string contractId);

        Task<OfferGroupItemEntityWrapper> GetOperationToOfferWrapper(string operationId);

        Task<bool> SetContracts(ContractsDownDto dto);

		Task<IEnumerable<string>> ContractIdsWithBottomSheetAvailable();

		Task<bool> GetContractsDisplayDirection();

		Task<IEnumerable<ContractEntity>> GetContracts(int? harvestYear = null);

        Task<DateTime?> GetContractsLastUpdate(int? harvestYear = null);

        Task<bool> SetOperations(OperationsDownDto dto);

        /// <summary>
        /// GetOperations returns one aggregate entity, while GetOperationEntities returns the rows
        /// for one harvest year.
        /// </summary>
        Task<OperationsEntity> GetOperations();

        Task<IEnumerable<OperationEntity>> GetOperationEntities(int harvestYear);

        Task<DateTime?> GetOperationsLastUpdateDate(int harvestYear);

        Task<bool> IsOperationAvailable(int harvestYear);

        Task<string> GetQuotationsDiffTime();

        Task<bool> SetCeretraceFirstPart(int harvestYear, CeretraceDownDto dto);

        /// <summary>
        /// The second part takes a Ceretrace calnorex id in addition to the harvest year and the
        /// DTO.
        /// </summary>
        Task<bool> SetCeretraceSecondPart(int harvestYear, long ceretraceCalnorexId, CeretraceDownDto dto);

        /// <summary>
        /// With no calnorexId a record is chosen without a specific id.
        /// </summary>
        Task<CeretraceWrapper> GetCeretraceWrapper(long? calnorexId = null);

        Task<CeretraceWrapper> GetCeretraceWrapper(CeretraceWrapper ceretrace);

        /// <summary>
        /// Child associations can be read all at once or for a single element id.
        /// </summary>
        Task<IEnumerable<CeretraceFormChildAssociationEntity>> GetChildAssociations();

        Task<IEnumerable<CeretraceFormChildAssociationEntity>> GetChildAssociationForElement(string elementId);

        Task<bool> SaveCeretrace(CeretraceWrapper ceretrace);

		Task<CeretraceWrapper> GetPreviousCeretraceWithValuesIfExists(CeretraceWrapper ceretrace);

		/// <summary>
		/// Builds form view wrappers from a Ceretrace user down DTO.
		/// </summary>
		Task<IEnumerable<FormViewWrapper>> GetCeretraceUserWrapper(CeretraceUserDownDto downDto);

        /// <summary>
        /// Cards are keyed by CardTypeEnum and have a matching TruncateCards call.
        /// </summary>
        Task<bool> SetCards(CardTypeEnum type, CardsDownDto dto);

        Task<DateTime?> GetMarketInfosLastUpdateDate();

        Task<IEnumerable<CardEntity>> GetMarketInfosCards();

        Task<bool> IsMarketInfosAvailable();

        /// <summary>
        /// Notifications are stored from a string dictionary and deleted by type and an optional
        /// harvest year.
        /// </summary>
        Task SetNotifications(Dictionary<string, string> data);

        Task<IEnumerable<NotificationEntity>> GetNotifications();

        Task DeleteNotification(string type, int? harvestYear);

        /// <summary>
        /// Each Truncate call names the same area as one of the Set calls above, and all of them
        /// return a bool.
        /// </summary>
        Task<bool> TruncateReferences(ReferenceType type);

        Task<bool> TruncateProductReferences();

        Task<bool> TruncateAgriReferences(AgriReferenceType type);

        Task<bool> TruncateAgriParcelleReferences();

        Task<bool> TruncateReferencesQuotation();

        Task<bool> TruncateHomePage();

        Task<bool> TruncateMyDatas();

        Task<bool> TruncateCompanies();

        Task<bool> TruncateDeliveriesTC();

        Task<bool> TruncateDeliveriesAgri();

        Task<bool> TruncateSummaryDeliveries();

        Task<bool> TruncateQuotationsDetail();

        Task<bool> TruncateOffers();

        Task<bool> TruncatePrices();

        Task<bool> TruncateContracts();

        Task<bool> TruncateOperations();

		Task<bool> TruncateCards(CardTypeEnum type);
    }
}
