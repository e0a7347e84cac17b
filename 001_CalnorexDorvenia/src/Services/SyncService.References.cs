/*
 * Pulls market info cards, user permissions and reference lists from the request service and
 * stores them through DatabaseService. Card and reference loads share one loop: fetch a page,
 * check the API result, persist it, then fetch the next page only if this one held at least Limit
 * items. Incremental loads pass the last stored update date as lastSync. Failures are logged, and
 * for cards and references also shown as a toast rather than rethrown. LoadFromServer runs the
 * same loop with a search text and also returns the fetched references.
 */
using Calnorex.Dorvenia.Commons.Enums;
using Calnorex.Dorvenia.Model.BusinessModel;
using Calnorex.Dorvenia.Model.Entities;
using Calnorex.Dorvenia.Services.Interfaces;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Reactive.Linq;
using System.Threading.Tasks;

namespace Calnorex.Dorvenia.Services
{
    public partial class SyncService : ISyncService
    {

        #region Cards

        public async Task LoadMarketInformations(bool isPullToRefresh = false)
        {
            try
            {
                // If the Market permission is not granted, the method returns without making any
                // request.
                if (await IsPermissionAllowed(PermissionCode.Market))
                {
                    // A pull-to-refresh passes a null lastSync instead of the stored last update
                    // date.
                    DateTime?
                        lastSync = isPullToRefresh ? null : await DatabaseService.GetMarketInfosLastUpdateDate();

                    int page = 1;
                    bool loopNext = true;

                    while (loopNext)
                    {
                        // Reset on every pass so that a failed API check or a null Result ends the
                        // loop.
                        loopNext = false;

                        SetBusyMessage($"Chargement des infos de marchés & actualités ({page})...");

                        var result = await _requestService.GetMarketInfos(lastSync, page);

                        if (CheckForApiResult(result?.ApiResult, "Une erreur est survenue lors de la récupération des infos  de marché"))
                        {

                            if (result?.Result != null)
                            {
                                // The page is stored before its images are downloaded.
                                await DatabaseService.SetCards(CardTypeEnum.MarketInfo, result.Result);
                                var res = result.Result;
                                if(res?.Cards?.Any(x => x.ImageId.HasValue) == true)
                                {
                                    // Cards flagged ToDelete are skipped and ids are deduplicated,
                                    // so cards with image ids 5, 5 and 7 (ToDelete) download image
                                    // 5 once.
                                    var imgIds = res.Cards.Where(x => x.ImageId.HasValue && !x.ToDelete).Select(x => x.ImageId.Value).Distinct();
                                    if(imgIds?.Any() ?? false)
                                        await DownloadAndRegisterImage(imgIds);
                                }
                                // A full page means more may follow: with Limit 50, a page of 50
                                // cards requests the next page, while 30 cards or an empty page
                                // stops.
                                loopNext = result.Result?.Cards?.Any() == true && result.Result.Limit <= result.Result.Cards.Count();
                            }
                        }

                        // The page number advances even after a failed check, but loopNext is
                        // already false, so the loop ends.
                        page++;
                    }
                }
            }
            catch (Exception ex)
            {
                LoggerService.Error(ex: ex);
                SendToast("Une erreur est survenue lors de la récupération des sociétés");
            }
        }

        #endregion Cards

        #region Permissions

        /// <summary>
        /// Load user permissions
        /// </summary>
        /// <returns></returns>
        public async Task LoadUserPermissions()
        {
            try
            {
                var result = await _requestService.GetUserRoleAndPermissions();
                // Permissions are saved only on Success with at least one permission. No
                // CheckForApiResult is called here, so a failed call shows no error message.
                if (result.ApiResult == ApiResult.Success && result.Result?.Permissions?.Any() == true)
                    await DatabaseService.SetUserPermissions(result.Result);
            }
            catch (Exception ex)
            {
                LoggerService.Error(ex: ex);
                // Exceptions are only logged, and the caller sees a normal completion.
                return;
            }
        }
        #endregion Permissions

        #region Referentiels

        public async Task LoadReferences()
        {
            try
            {
                // Each ReferenceType value is synced in enum order, with its own last update date
                // and its own paging.
                foreach (var type in (ReferenceType[])Enum.GetValues(typeof(ReferenceType)))
                {
                    DateTime? lastSync = await DatabaseService.GetReferencesLastUpdateDate(type);

                    int page = 1;
                    bool loopNext = true;

                    while (loopNext)
                    {
                        loopNext = false;
                        SetBusyMessage($"Chargement du référentiel {type} ({page})...");

                        var result = await _requestService.GetReferences(type, page, lastSync);

                        if (CheckForApiResult(result?.ApiResult, "Une erreur est survenue lors de la récupération du référentiel"))
                        {
                            if (result?.Result != null)
                            {
                                await DatabaseService.SetReferences(type, result.Result);
                                // Uses the same full-page rule as the cards loop, applied to
                                // References.
                                loopNext = result.Result?.References?.Any() == true && result.Result.Limit <= result.Result.References.Count();
                            }
                        }

                        page++;
                    }
                }
            }
            catch (Exception ex)
            {
                LoggerService.Error(ex: ex);
                SendToast("Une erreur est survenue lors de la récupération du référentiel");
            }
        }
        /// <summary>
        /// Pages through references that match searchText, stores each page, and returns every item
        /// fetched. There is no try/catch, so exceptions reach the caller.
        /// </summary>
        private async Task<IEnumerable<Model.DTOs.Down.ReferenceDownDto>> LoadFromServer(ReferenceType type, string searchText)
        {
            List<Model.DTOs.Down.ReferenceDownDto> references = new List<Model.DTOs.Down.ReferenceDownDto>();
            DateTime? lastSync = await DatabaseService.GetReferencesLastUpdateDate(type);

            int page = 1;
            bool loopNext = true;

            while (loopNext)
            {
                loopNext = false;
                SetBusyMessage($"Chargement du référentiel {type} ({page})...");

                var result = await _requestService.GetReferences(type, page, lastSync, searchText);

                if (CheckForApiResult(result?.ApiResult, "Une erreur est survenue lors de la récupération du référentiel"))
                {

                    if (result?.Result != null)
                    {
                        await DatabaseService.SetReferences(type, result.Result);
                        // Returned items are marked IsSecondary in place before being collected.
                        // If References is null, res is null and nothing is added.
                        var res = result.Result?.References?.Select(x => { x.IsSecondary = true; return x; })?.ToList();
                        if (res != null)
                            references.AddRange(res);
                        // Stops when a page adds no items, or when it returns fewer items than
                        // Limit.
                        loopNext = res?.Any() == true && result.Result.Limit <= result.Result.References.Count();

                    }
                }

                page++;
            }

            // Returns an empty list if the first request fails its API check.
            return references;
        }

        #endregion Referentiels

    }
}
