/*
 * Pulls companies, home-page data and market quotations from the request service and stores them
 * in the local database, updating the busy message as it goes. The paged loaders share one
 * pattern: read a last-update date from the database once, request pages 1, 2, 3 with that date,
 * store each page, and ask for another only while the page came back at least as full as its
 * reported limit. A false result from CheckForApiResult ends the loop, and any exception is logged
 * and shown as a toast. Quotation loads run only when the QuotationList permission is granted.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using Calnorex.Dorvenia.Commons.Enums;
using Calnorex.Dorvenia.Model.BusinessModel;
using Calnorex.Dorvenia.Model.DTOs.Down;
using Calnorex.Dorvenia.Services.Interfaces;
using Newtonsoft.Json;

using Xamarin.Forms;

namespace Calnorex.Dorvenia.Services
{
    public partial class SyncService : ISyncService
    {
        #region Load Companies

        public async Task LoadCompanies()
        {
            try
            {
                // The date is read once before the loop, so every page of this run uses the same
                // cutoff even though SetCompanies writes new rows between pages.
                DateTime? lastUpdate = await DatabaseService.GetCompaniesLastUpdateDate();
                int page = 1;
                bool hasAnyResult;
                do
                {
                    hasAnyResult = false;
                    SetBusyMessage(string.Format("Chargement des sociétés ({0})...", page));

                    var companiesResult = await _requestService.GetCompanies(page, lastUpdate);
                    // Pages already stored stay stored when a later page fails this check; the
                    // loop just stops there.
                    if (!CheckForApiResult(companiesResult?.ApiResult, "Une erreur est survenue lors de la récupération des sociétés"))
                        break;
                    if (companiesResult?.Result != null)
                    {
                        await DatabaseService.SetCompanies(companiesResult.Result);
                        // Paging rule: with Limit 50, a page of 50 companies asks for the next
                        // page, while 37, an empty list or a null list stops. If Result itself is
                        // null the flag stays false and the loop also ends.
                        hasAnyResult = (companiesResult.Result?.Companies?.Any()).GetValueOrDefault() && companiesResult.Result.Limit <= companiesResult.Result.Companies.Count();
                    }
                    page += 1;
                }
                while (hasAnyResult);
            }
            catch (Exception ex)
            {
                LoggerService.Error(null, ex);
                SendToast("Une erreur est survenue lors de la récupération des sociétés");
            }
        }

        #endregion

        #region Load HomePage

        public async Task LoadHomePage(bool isMessageVisible = true, bool isPullToRefresh = false)
        {
            try
            {
                if (isMessageVisible)
                    SetBusyMessage("Chargement de la page d'accueil...");

                // Pull-to-refresh sends a null date instead of the stored one, so the request
                // carries no cutoff.
                DateTime? lastUpdate = isPullToRefresh ? null : await DatabaseService.GetHomePageLastUpdateDate();
                var homePageResult = await _requestService.GetHomePage(lastUpdate);
                if (!CheckForApiResult(homePageResult?.ApiResult, "Une erreur est survenue lors de la récupération des données de l'accueil"))
                    return;

                if (homePageResult?.Result != null)
                {
                    await DatabaseService.SetHomePage(homePageResult.Result);

                    var carousel = homePageResult.Result.Carousel;
                    // The image step runs only when at least one card has an image id.
                    if ((carousel?.Cards?.Any(x => x.ImageId.HasValue)).GetValueOrDefault())
                    {
                        // Cards flagged ToDelete are skipped and ids are deduplicated, so each
                        // image is fetched once: cards with ids 4, 4 and 9 plus a deleted card
                        // with id 7 give the list 4, 9.
                        var cardImagesId = carousel.Cards.Where(x => x.ImageId.HasValue && !x.ToDelete).Select(x => x.ImageId.Value)
                                                            .Distinct();

                        // The list can still be empty when every card with an image is flagged
                        // ToDelete, and then no download is started.
                        if (cardImagesId?.Any() == true)
                            await DownloadAndRegisterImage(cardImagesId);
                    }
                }
            }
            catch (Exception ex)
            {
                LoggerService.Error(null, ex);
                SendToast("Une erreur est survenue lors de la récupération des données de l'accueil");
            }
        }

        #endregion

        #region Quotations

        public async Task LoadQuotations(bool isPullToRefresh = false)
        {
            // The permission check sits outside the try, so an exception thrown by it is not
            // caught or toasted here; without permission the method does nothing.
            if (await IsPermissionAllowed(PermissionCode.QuotationList))
            {
                try
                {
                    DateTime? lastUpdate = isPullToRefresh ? null : await DatabaseService.GetQuotationsDetailLastUpdateDate();
                    int page = 1;
                    bool hasAnyResult;
                    do
                    {
                        hasAnyResult = false;
                        SetBusyMessage(string.Format("Chargement des cotations ({0})...", page));

                        var quotationsResult = await _requestService.GetQuotations(lastUpdate, page);
                        if (!CheckForApiResult(quotationsResult?.ApiResult, "Une erreur est survenue lors de la récupération des cotations"))
                            break;

                        if (quotationsResult?.Result != null)
                        {
                            // Each page is stored before the decision on the next page, so an
                            // exception on a later page keeps the earlier ones.
                            await DatabaseService.SetQuotationsDetail(quotationsResult.Result);

                            // Same stop rule as for companies, counting Markets against Limit.
                            hasAnyResult = (quotationsResult.Result?.Markets?.Any()).GetValueOrDefault() && quotationsResult.Result.Limit <= quotationsResult.Result.Markets.Count();
                        }
                        page += 1;
                    }
                    while (hasAnyResult);
                }
                catch (Exception ex)
                {
                    LoggerService.Error(null, ex);
                    SendToast("Une erreur est survenue lors de la récupération des cotations");
                }
            }
        }

        /// <summary>
        /// Loads the history of a single market id into a separate history store; its cutoff date
        /// is kept per id, and this overload has no pull-to-refresh option, so the stored date is
        /// always used.
        /// </summary>
        public async Task LoadQuotations(string id)
        {
            if (await IsPermissionAllowed(PermissionCode.QuotationList))
            {
                try
                {
                    DateTime? lastUpdate = await DatabaseService.GetQuotationsDetailHistoryLastUpdateDate(id);
                    int page = 1;
                    bool hasAnyResult;
                    do
                    {
                        hasAnyResult = false;
                        SetBusyMessage(string.Format("Chargement des cotations {0} ({1})...", id, page));

                        var quotationsResult = await _requestService.GetQuotations(lastUpdate, page, id);
                        if (!CheckForApiResult(quotationsResult?.ApiResult, "Une erreur est survenue lors de la récupération des cotations"))
                            break;

                        if (quotationsResult?.Result != null)
                        {
                            await DatabaseService.SetQuotationsDetailHistory(quotationsResult.Result);

                            // Same paging rule as the list load: a full page, Markets count at
                            // least Limit, asks for the next page.
                            hasAnyResult = (quotationsResult.Result?.Markets?.Any()).GetValueOrDefault() && quotationsResult.Result.Limit <= quotationsResult.Result.Markets.Count();
                        }
                        page += 1;
                    }
                    while (hasAnyResult);
                }
                catch (Exception ex)
                {
                    LoggerService.Error(null, ex);
                    SendToast("Une erreur est survenue lors de la récupération des cotations");
                }
            }
        }

        #endregion
    }
}
