/*
 * Pulls paged data from the remote API into the local database for agricultural deliveries, TC
 * deliveries, forward operations and price sheets. Each method first checks a permission and
 * returns quietly if it is denied. It then loops from page 1: it updates the busy message,
 * requests one page, stores it through DatabaseService and uses the page contents to decide
 * whether to fetch the next one. The delivery and operation loaders are incremental: they pass the
 * last stored update date, unless a pull-to-refresh clears it to null. A failed API result check
 * breaks out of the loop, and an exception is logged and shown as a toast.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Calnorex.Dorvenia.Commons.Enums;
using Calnorex.Dorvenia.Model.Entities;
using Calnorex.Dorvenia.Model.Entities.Interfaces;
using Calnorex.Dorvenia.Services.Interfaces;
using Prism.Ioc;

namespace Calnorex.Dorvenia.Services
{
    public partial class SyncService : ISyncService
    {
        /// <summary>
        /// A null harvestYear falls back to the selected default harvest year, both for the
        /// last-update lookup and for each page request.
        /// </summary>
        public async Task LoadAgriDeliveries(int? harvestYear = null, bool isPullToRefresh = false)
        {
            if (!await IsPermissionAllowed(PermissionCode.DeliveryList))
                return;

            try
            {
                // On pull-to-refresh no date is sent with the requests. Otherwise the last update
                // date stored for that harvest year is passed.
                DateTime? syncDate = isPullToRefresh
                    ? null
                    : await DatabaseService.GetDeliveriesAgriLastUpdateDate(harvestYear ??
                                                                            _preferencesHelper.SelectedDefaultHarvestYear);

                var paging = 1;
                var hasMore = true;
                while (hasMore)
                {
                    // hasMore is cleared at the start of every pass and only set again by a full
                    // page, so a null result or an empty page ends the loop.
                    hasMore = false;
                    SetBusyMessage($"Chargement des livraisons ({paging})...");

                    var apiResult = await _requestService.GetAgriDeliveries(paging, syncDate,
                        harvestYear ?? _preferencesHelper.SelectedDefaultHarvestYear);
                    if (!CheckForApiResult(apiResult?.ApiResult,
                        "Une erreur est survenue lors de la récupération des livraisons"))
                        break;

                    if (apiResult?.Result != null)
                    {
                        // ConfigureAwait(false) lets the rest of the loop, including the next
                        // SetBusyMessage call and request, continue off the original
                        // synchronization context.
                        await DatabaseService.SetDeliveriesAgri(apiResult.Result).ConfigureAwait(false);

                        // A page counts as full when its delivery count reaches Limit. With Limit
                        // 50, a page of 50 deliveries leads to a request for the next page, while
                        // a page of 37 ends the loop.
                        if (apiResult.Result.Deliveries?.Any() == true &&
                            apiResult.Result.Limit <= apiResult.Result.Deliveries.Count())
                            hasMore = true;
                    }

                    paging++;
                }
            }
            catch (Exception e)
            {
                LoggerService.Error(null, e);
                SendToast("Une erreur est survenue lors de la récupération des livraisons");
            }
        }

        /// <summary>
        /// Same paging loop as the agricultural loader, with no harvest year involved.
        /// </summary>
        public async Task LoadDeliveriesTC(bool isPullToRefresh = false)
        {
            if (!await IsPermissionAllowed(PermissionCode.DeliveryList))
                return;

            try
            {
                DateTime? syncDate = isPullToRefresh
                    ? null
                    : await DatabaseService.GetDeliveriesTCLastUpdateDate();

                var paging = 1;
                var hasMore = true;
                while (hasMore)
                {
                    hasMore = false;
                    SetBusyMessage($"Chargement des livraisons ({paging})...");

                    var apiResult = await _requestService.GetTcDeliveries(paging, syncDate);
                    if (!CheckForApiResult(apiResult?.ApiResult,
                        "Une erreur est survenue lors de la récupération des livraisons"))
                        break;

                    if (apiResult?.Result != null)
                    {
                        await DatabaseService.SetDeliveriesTC(apiResult.Result).ConfigureAwait(false);

                        if (apiResult.Result.Deliveries?.Any() == true &&
                            apiResult.Result.Limit <= apiResult.Result.Deliveries.Count())
                            hasMore = true;
                    }

                    paging++;
                }
            }
            catch (Exception e)
            {
                LoggerService.Error(null, e);
                SendToast("Une erreur est survenue lors de la récupération des livraisons");
            }
        }

        public async Task LoadOperations(int? harvestYear = null, bool isPullToRefresh = false)
        {
            if (!await IsPermissionAllowed(PermissionCode.OperationList))
                return;

            try
            {
                DateTime? syncDate = isPullToRefresh
                    ? null
                    : await DatabaseService.GetOperationsLastUpdateDate(harvestYear ??
                                                                        _preferencesHelper.SelectedDefaultHarvestYear);

                var paging = 1;
                var hasMore = true;
                while (hasMore)
                {
                    hasMore = false;
                    SetBusyMessage($"Chargement des opérations à terme ({paging})...");

                    var apiResult = await _requestService.GetOperationTerme(paging,
                        harvestYear ?? _preferencesHelper.SelectedDefaultHarvestYear, syncDate);
                    if (!CheckForApiResult(apiResult?.ApiResult,
                        "Une erreur est survenue lors de la récupération des opérations à terme"))
                        break;

                    if (apiResult?.Result != null)
                    {
                        await DatabaseService.SetOperations(apiResult.Result);

                        // Unlike the delivery loaders, any non-empty page triggers another
                        // request. Pages of 100 and then 3 operations still lead to a request for
                        // page 3, and only an empty or null list ends the loop.
                        if (apiResult.Result.Operations?.Any() == true)
                            hasMore = true;
                    }

                    paging++;
                }
            }
            catch (Exception e)
            {
                LoggerService.Error(null, e);
                SendToast("Une erreur est survenue lors de la récupération des opérations à terme");
            }
        }

        /// <summary>
        /// No sync date is used here, so every call walks all pages from page 1.
        /// </summary>
        public async Task LoadPrices()
        {
            if (!await IsPermissionAllowed(PermissionCode.Prices))
                return;

            try
            {
                var paging = 1;
                var hasMore = true;
                while (hasMore)
                {
                    hasMore = false;
                    SetBusyMessage($"Chargement des feuilles de prix ({paging})...");

                    var apiResult = await _requestService.GetPrices(paging);
                    if (!CheckForApiResult(apiResult?.ApiResult,
                        "Une erreur est survenue lors de la récupération des feuilles de prix"))
                        break;

                    if (apiResult?.Result != null)
                    {
                        await DatabaseService.SetPrices(apiResult.Result);

                        // Paging stops only when a page returns no groups, the same rule as for
                        // operations.
                        if (apiResult.Result.Groups?.Any() == true)
                            hasMore = true;
                    }

                    paging++;
                }
            }
            catch (Exception e)
            {
                LoggerService.Error(null, e);
                SendToast("Une erreur est survenue lors de la récupération des feuilles de prix");
            }
        }
    }
}
