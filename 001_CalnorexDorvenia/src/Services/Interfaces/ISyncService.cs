/*
 * Declares the loading and sync operations that fill the app's data. Most return a bare Task, so
 * their callers get no data back. Many take an optional harvest year and an isPullToRefresh flag,
 * and both default so callers can omit them. The reference and variety lookups return down DTO
 * lists, while LoadOfferDetails and LoadBL return DataResult wrappers.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Calnorex.Dorvenia.Commons.Enums;
using Calnorex.Dorvenia.Model.BusinessModel;
using Calnorex.Dorvenia.Model.DTOs.Down;
using Calnorex.Dorvenia.Model.Entities;

namespace Calnorex.Dorvenia.Services.Interfaces
{
    public interface ISyncService
    {
        Task LoadUserPermissions();
        Task LoadAgriDeliveries(int? harvestYear = null, bool isPullToRefresh = false);
        Task LoadCompanies();
        Task LoadContracts(int? harvestYear = null, bool isPullToRefresh = false);
        Task LoadContractsTC(int? harvestYear = null, bool isPullToRefresh = false);
        Task LoadDeliveriesTC(bool isPullToRefresh = false);
        Task LoadDeliverySummaries(int? harvestYear = null, bool isPullToRefresh = false);
        Task LoadHomePage(bool isMessageVisible = true, bool isPullToRefresh = false);
        Task LoadMarges();
        Task LoadMyData(bool isPullToRefresh = false);
        Task LoadOffers(int? harvestYear = null, bool isPullToRefresh = false);
        /// <summary>
        /// Takes the same four ids as IRequestService.GetOfferDetails and returns the same result
        /// type.
        /// </summary>
        Task<DataResult<OfferDetailsDownDto>> LoadOfferDetails(long offerId, long typeId, long actionId, long companyId);
        Task LoadQuotations(bool isPullToRefresh = false);
        /// <summary>
        /// A call with no arguments binds to the bool overload above, since this one's id has no
        /// default.
        /// </summary>
        Task LoadQuotations(string id);
        Task LoadReferences();
        /// <summary>
        /// Unlike the parameterless LoadReferences, this overload returns the matching references
        /// for one type and search text.
        /// </summary>
        Task<IEnumerable<ReferenceDownDto>> LoadReferences(ReferenceType type, string searchText);
        Task<IEnumerable<ReferenceAgriDownDto>> LoadAgriReferences(AgriReferenceType type, string searchText);
        Task<IEnumerable<ReferenceAgriParcelleDownDto>> LoadAgriParcelleReferences(string searchText);
        Task<IEnumerable<ReferenceDownDto>> LoadVarietes(string searchText, long? idCulture, long? idSousFiliere);
        Task LoadReferencesCotation();
        Task LoadPrices();
        Task FullSync();
        Task SyncAgri();
        Task SyncFromNotification(IEnumerable<NotificationEntity> toSync);
        Task LoadOperations(int? harvestYear = null, bool isPullToRefresh = false);
        Task LoadMarketInformations(bool isPullToRefresh = false);
        Task<DataResult<CeretraceDownDto>> LoadBL(int harvestYear);
        Task SyncIfNeeded();
        Task LoadMultifarming();

    }
}
