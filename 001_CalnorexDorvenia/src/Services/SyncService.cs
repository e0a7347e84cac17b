using Calnorex.Dorvenia.Commons.Enums;
using Calnorex.Dorvenia.Helpers.Interfaces;
using Calnorex.Dorvenia.Model.BusinessModel;
using Calnorex.Dorvenia.Model.DTOs.Down;
using Calnorex.Dorvenia.Model.Entities;
using Calnorex.Dorvenia.Services.Interfaces;
using Calnorex.Dorvenia.Services.MockData;
using PageUpX.Core.Log;
using Plugin.Fingerprint;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Calnorex.Dorvenia.Services
{
    public partial class SyncService : ISyncService
    {
        private readonly IPuxLogger LoggerService;
        private readonly IRequestService _requestService;
        private readonly IDatabaseService DatabaseService;
        private readonly IPreferencesHelper _preferencesHelper;

        public bool IsSyncActive;

        public SyncService(IPuxLogger puxLogger,
                           IRequestService requestService,
                           IDatabaseService databaseService, 
                           IPreferencesHelper preferencesHelper)
        {
            LoggerService = puxLogger;
            _preferencesHelper = preferencesHelper;
            _requestService = requestService;
            DatabaseService = databaseService;
        }

        /// <summary>
        /// Runs every reference load in sequence with progress from 0.01 to 1. The flag is cleared
        /// only at the end; each load catches its own errors, so the flag is cleared even if some
        /// loads failed.
        /// </summary>
        public async Task FullSync()
        {
            SetProgress(0.01f);
            await LoadReferences();

            SetProgress(0.1f);
            await LoadProductReferences();

            SetProgress(0.3f);
            await LoadReferencesCotation();

            SetProgress(0.5f);
            await LoadCompanies();

            SetProgress(0.7f);
            await LoadAgriReferences();

            SetProgress(0.8f);
            await LoadAgriParcelleReferences();

            SetProgress(1f);
            SetBusyMessage(string.Empty);
            _preferencesHelper.Sync = false;
        }

        /// <summary>
        /// Permissions load first because every later load checks them, and they also reload the
        /// standard references.
        /// </summary>
        public async Task SyncAgri()
        {
            SetProgress(0.1f);
            await LoadUserPermissions();

            SetProgress(0.4f);
            await LoadAgriReferences();

            SetProgress(0.6f);
            await LoadAgriParcelleReferences();

            SetProgress(0.8f);
            // Progress stops at 0.8 here; it never reaches 1.
            SetBusyMessage(string.Empty);
        }

        /// <summary>
        /// Multifarming data uses the default harvest year, since null years fall back to it.
        /// MyData ignores the local date only when isPullToRefresh is true, which false here is
        /// not.
        /// </summary>
        public async Task LoadMultifarming()
        {
            await LoadOffers(null);
            await LoadMyData(false);
            await LoadDeliverySummaries(null);
            await LoadAgriDeliveries(null);
            await LoadContracts(null);
        }

        /// <summary>
        /// Handles each pending notification in order and awaits each load before the next, so
        /// loads never overlap.
        /// </summary>
        public async Task SyncFromNotification(IEnumerable<NotificationEntity> toSync)
        {
            foreach (var item in toSync)
            {
                // Only the year-scoped loads use this; a null year falls back to the selected
                // default harvest year in those loads.
                var year = item.HarvestYear;
                // The type is compared lower-cased and trimmed, so "Contrats " and "contrats" both
                // match; a null item or type falls through to the delete below.
                switch (item?.Type?.ToLower().Trim())
                {
                    case "action":
                        await LoadReferences(ReferenceType.Action);
                        break;
                    case "typeproprieteoffre":
                        await LoadReferences(ReferenceType.OffreProperty);
                        break;
                    case "typeoffre":
                        await LoadReferences(ReferenceType.Offre);
                        break;
                    case "culture":
                        await LoadReferences(ReferenceType.Culture);
                        break;
                    case "typeproduit":
                        await LoadReferences(ReferenceType.PhytoProduct);
                        break;
                    case "commune":
                        // Agri data is loaded only when the user is in agri mode; otherwise the
                        // notification is still deleted below.
                        if (!_preferencesHelper.IsModeAgri)
                            break;
                        await LoadAgriReferences(AgriReferenceType.Commune);
                        break;
                    case "filiere":
                        if (!_preferencesHelper.IsModeAgri)
                            break;
                        await LoadAgriReferences(AgriReferenceType.Filiere);
                        break;
                    case "site":
                        if (!_preferencesHelper.IsModeAgri)
                            break;
                        await LoadAgriReferences(AgriReferenceType.Site);
                        break;
                    case "parcelle":
                        if (!_preferencesHelper.IsModeAgri)
                            break;
                        await LoadAgriParcelleReferences();
                        break;
                    case "societe":
                        await LoadCompanies();
                        break;
                    case "produit":
                        await LoadProductReferences();
                        break;
                    case "referencecotation":
                        await LoadReferencesCotation();
                        break;
                    case "accueil":
                        await LoadHomePage();
                        // Tells the home screen to reload after the local home data was replaced.
                        MessagingCenter.Send(nameof(Constants.FunctionnalitiesNames.HomeRefresh), nameof(Constants.ToastMessages.Load), false);
                        break;
                    case "cotations":
                        await LoadQuotations();
                        break;
                    case "contrats":
                        if (!_preferencesHelper.IsModeAgri)
                            break;
                        await LoadContracts(year);
                        break;
                    case "contratstc":
                        // Trade-commodities data is loaded only for TC users.
                        if (!_preferencesHelper.IsUserTC)
                            break;
                        await LoadContractsTC(year);
                        break;
                    case "offres":
                        if (!_preferencesHelper.IsModeAgri)
                            break;
                        await LoadOffers(year);
                        break;
                    case "operations":
                        if (!_preferencesHelper.IsModeAgri)
                            break;
                        await LoadOperations(year);
                        break;
                    case "livraisons":
                        if (!_preferencesHelper.IsModeAgri)
                            break;
                        await LoadAgriDeliveries(year);
                        break;
                    case "livraisonstc":
                        if (!_preferencesHelper.IsUserTC)
                            break;
                        await LoadDeliveriesTC();
                        break;
                    case "synthese":
                        if (!_preferencesHelper.IsModeAgri)
                            break;
                        await LoadDeliverySummaries(year);
                        break;
                    case "feuilleprix":
                        if (!_preferencesHelper.IsUserTC)
                            break;
                        await LoadPrices();
                        break;
                    case "actus":
                        await LoadMarketInformations();
                        break;
                    case "marges":
                        if (!_preferencesHelper.IsUserTC)
                            break;
                        await LoadMarges();
                        break;
                    case "mesdonnees":
                        if (_preferencesHelper.IsModeAgri)
                            await LoadMyData();
                        break;
                }
                // The notification is deleted after handling whether or not its type matched, was
                // skipped for the current mode or its load failed, so it is never retried. This
                // line reads item directly, so a null item throws here.
                await DatabaseService.DeleteNotification(item.Type, item.HarvestYear);
            }
        }

        /// <summary>
        /// Stops early when the server returns no last-update info at all, so neither the
        /// per-dataset refreshes nor the three-month company refresh run.
        /// </summary>
        public async Task SyncIfNeeded()
        {
            // Every later step reads this one response; a null Result here skips them all.
            var lastUpdate = await _requestService.GetLastUpdateDate();
            if (lastUpdate.Result == null)
                return;

            var now = DateTime.Now;
            // AddMonths clamps to the end of the target month, so 30 November plus three months
            // gives 28 or 29 February.
            var shoud3monthRefresh = _preferencesHelper.LastLocalRefresh.AddMonths(3);
            var shouldRefreshBy3Month = now > shoud3monthRefresh;

            await LoadIfNeeded(lastUpdate.Result?.References, _preferencesHelper.LastRefreshReferenceDate, 
                        LoadReferences, DatabaseService.TruncateReferences).ConfigureAwait(false);

            await LoadIfNeeded(lastUpdate.Result?.ReferencesAgri, _preferencesHelper.LastRefreshReferenceDateAgri, 
                        LoadAgriReferences, DatabaseService.TruncateReferencesAgri).ConfigureAwait(false);

            await LoadIfNeeded(lastUpdate.Result?.Products, _preferencesHelper.LastRefreshReferenceDateProducts,
                        LoadProductReferences, DatabaseService.TruncateProductReferences).ConfigureAwait(false);
            
            // The home page is gated on the References server date, compared against its own local
            // home date.
            await LoadIfNeeded(lastUpdate.Result?.References, _preferencesHelper.LastRefreshHomeDate, 
                        () => LoadHomePage(false), DatabaseService.TruncateHome).ConfigureAwait(false);
            
            await LoadIfNeeded(lastUpdate.Result?.ReferencesCotation, _preferencesHelper.LastRefreshReferenceDateCotation, 
                        LoadReferencesCotation, DatabaseService.TruncateQuotationReferences).ConfigureAwait(false);

            await LoadIfNeeded(lastUpdate.Result?.Companies, _preferencesHelper.LastRefreshCompanyDate, 
                        LoadCompanies, DatabaseService.TruncateCompanies).ConfigureAwait(false);

            // Companies are reloaded at least every three months regardless of server dates; for
            // example a last local refresh on 10 January forces a reload on any run after 10
            // April.
            if (shouldRefreshBy3Month)
            {
                await LoadCompanies().ConfigureAwait(false);
                _preferencesHelper.LastLocalRefresh = now;
            }

            
        }

        /// <summary>
        /// Refreshes one data set by comparing the server's last-update date with the locally
        /// stored one. Does nothing when both dates exist and the server is not newer.
        /// </summary>
        private async Task LoadIfNeeded(DateTime? lastUpdate, DateTime? localLastUpdate, 
            Func<Task> load, Func<Task> truncate)
        {
            // A null server date means the server holds no timestamp for this data set, so the
            // local copy is wiped before reloading in full rather than merged.
            if (lastUpdate == null)
            {
                await truncate();
                await load();
                return;
            }
            // Reloads when the server is newer or nothing was ever stored locally. Comparing a
            // value with a null localLastUpdate yields false in C#, so the HasValue test is what
            // catches the never-loaded case.
            if (lastUpdate > localLastUpdate || !localLastUpdate.HasValue)
            {
                await load();
                return;
            }
        }

        public async Task LoadMarketInformations(bool isPullToRefresh = false)
        {
            try
            {
                if (!await IsPermissionAllowed(PermissionCode.MarketInformations))
                    return;

                SetBusyMessage("Chargement des actualités...");
                var lastUpdatedDate = isPullToRefresh ? null : await DatabaseService.GetMarketInformationsLastUpdateDate().ConfigureAwait(false);
                var result = await _requestService.GetMarketInformations(lastUpdatedDate).ConfigureAwait(false);
                if (!CheckForApiResult(result?.ApiResult, "Une erreur est survenue lors de la récupération des actualités"))
                    return;

                if (result?.Result != null)
                {
                    await DatabaseService.SetMarketInformations(result.Result).ConfigureAwait(false);
                }
            }
            catch (Exception e)
            {
                LoggerService.Error(null, e, "LoadMarketInformations");
                SendToast("Une erreur est survenue lors de la récupération des actualités");
            }
        }

        public async Task LoadUserPermissions()
        {
            try
            {
                SetBusyMessage("Chargement des permissions...");
                var permissionsResult = await _requestService.GetUserPermissions().ConfigureAwait(false);
                if (!CheckForApiResult(permissionsResult?.ApiResult, "Vous ne disposez pas des droits à l'application"))
                    return;

                // Local rights are only ever set to true here, never reset to false, so a later
                // multifarming answer leaves them set.
                if (permissionsResult?.Result != null && !permissionsResult.Result.IsClientInMultifarming)
                {
                    _preferencesHelper.HasUserLocalRights = true;
                }
                // Recomputed on every call, so a missing result turns the TC flag off.
                _preferencesHelper.IsUserTC = permissionsResult?.Result != null && permissionsResult.Result.ProfilMetier == UtilisateurType.TradeCommodities;
                _preferencesHelper.ProfilMetier = permissionsResult?.Result?.ProfilMetier;

                if (permissionsResult?.Result != null && permissionsResult.Result.Features != null && permissionsResult.Result.Features.Length > 0)
                {
                    foreach (var item in permissionsResult.Result.Features)
                    {
                        // Feature ids unknown to the local permission list are ignored.
                        var permission = Constants.Permissions.Find(x => x.Id == item);
                        if (permission != null)
                            _preferencesHelper.AddPermission(permission);
                    }
                }

                // Unlike the lines above, these read Result without a null check; a null Result
                // throws and ends in the catch with the generic rights toast.
                _preferencesHelper.IsBettercockpitActive = permissionsResult.Result.IsBettercockpitActive;

                // Loaded after the permissions were stored, since it checks the References
                // permission.
                await LoadReferences();
                await DatabaseService.UpdateSettings(new SettingsDownDto() { IsClientInMultifarming = permissionsResult.Result.IsClientInMultifarming });
            }
            catch (Exception e)
            {
                LoggerService.Error(null, e, "LoadUserPermissions");
                SendToast("Une erreur est survenue lors de la récupération des droits à l'application");
            }
        }

        public async Task LoadReferences()
        {
            try
            {
                if (!await IsPermissionAllowed(PermissionCode.References))
                    return;

                SetBusyMessage("Chargement des références standards...");
                var permissionsResult = await _requestService.GetReferences().ConfigureAwait(false);
                if (!CheckForApiResult(permissionsResult?.ApiResult, "Une erreur est survenue lors de la récupération des références"))
                    return;

                if (permissionsResult?.Result != null)
                    await DatabaseService.SetReferences(permissionsResult.Result).ConfigureAwait(false);
            }
            catch (Exception e)
            {
                LoggerService.Error(null, e, "LoadReferences");
                SendToast("Une erreur est survenue lors de la récupération des références");
            }
        }

        /// <summary>
        /// Incremental load of one reference type since its latest local date. Returns the received
        /// items, or null on no permission, API failure, empty result or exception.
        /// </summary>
        public async Task<IEnumerable<ReferenceDownDto>> LoadReferences(ReferenceType type, string searchText = null)
        {
            try
            {
                if (!await IsPermissionAllowed(PermissionCode.References))
                    return null;

                SetBusyMessage($"Chargement des références {searchText}...");
                // Only items changed since this date are requested; null for an empty table means
                // all of them.
                var lastUpd = await DatabaseService.GetLastReferenceDate(type);
                var result = await _requestService.GetReferencesByType(type, lastUpd, searchText).ConfigureAwait(false);
                if (!CheckForApiResult(result?.ApiResult, $"Une erreur est survenue lors de la récupération des références"))
                    return null;

                if (result?.Result != null)
                {
                    await DatabaseService.SetReferenceByType(type, result.Result);
                    return result.Result;
                }
                return null;
            }
            catch (Exception e)
            {
                LoggerService.Error(null, e, "LoadReferences");
                SendToast($"Une erreur est survenue lors de la récupération des références");
                return null;
            }
        }

        public async Task LoadAgriReferences()
        {
            try
            {
                if (!await IsPermissionAllowed(PermissionCode.ReferencesAgri))
                    return;

                SetBusyMessage("Chargement des références filières...");
                var permissionsResult = await _requestService.GetReferencesAgri().ConfigureAwait(false);
                if (!CheckForApiResult(permissionsResult?.ApiResult, "Une erreur est survenue lors de la récupération des références"))
                    return;

                if (permissionsResult?.Result != null)
                    await DatabaseService.SetAgriReferences(permissionsResult.Result).ConfigureAwait(false);
            }
            catch (Exception e)
            {
                LoggerService.Error(null, e, "LoadAgriReferences");
                SendToast("Une erreur est survenue lors de la récupération des références");
            }
        }

        public async Task<IEnumerable<ReferenceAgriDownDto>> LoadAgriReferences(AgriReferenceType type, string searchText = null)
        {
            try
            {
                if (!await IsPermissionAllowed(PermissionCode.ReferencesAgri))
                    return null;

                SetBusyMessage($"Chargement des références {searchText}...");
                var lastUpd = await DatabaseService.GetLastReferenceAgriDate(type);
                var result = await _requestService.GetReferencesAgriByType(type, lastUpd, searchText).ConfigureAwait(false);
                if (!CheckForApiResult(result?.ApiResult, $"Une erreur est survenue lors de la récupération des références"))
                    return null;

                if (result?.Result != null)
                {
                    await DatabaseService.SetReferenceAgriByType(type, result.Result);
                    return result.Result;
                }
                return null;
            }
            catch (Exception e)
            {
                LoggerService.Error(null, e, "LoadAgriReferences");
                SendToast($"Une erreur est survenue lors de la récupération des références");
                return null;
            }
        }

        public async Task LoadAgriParcelleReferences()
        {
            try
            {
                if (!await IsPermissionAllowed(PermissionCode.ReferencesAgri))
                    return;

                SetBusyMessage("Chargement des références agripar...");
                var permissionsResult = await _requestService.GetReferencesAgriParcelles().ConfigureAwait(false);
                if (!CheckForApiResult(permissionsResult?.ApiResult, "Une erreur est survenue lors de la récupération des références"))
                    return;

                if (permissionsResult?.Result != null)
                    await DatabaseService.SetAgriParcelleReferences(permissionsResult.Result).ConfigureAwait(false);
            }
            catch (Exception e)
            {
                LoggerService.Error(null, e, "LoadAgriParcelleReferences");
                SendToast("Une erreur est survenue lors de la récupération des références");
            }
        }

        /// <summary>
        /// Search results are returned to the caller and not stored locally.
        /// </summary>
        public async Task<IEnumerable<ReferenceAgriParcelleDownDto>> LoadAgriParcelleReferences(string searchText)
        {
            try
            {
                if (!await IsPermissionAllowed(PermissionCode.ReferencesAgri))
                    return null;

                SetBusyMessage($"Chargement des références {searchText}...");
                var result = await _requestService.GetReferencesAgriParcelles(searchText).ConfigureAwait(false);
                if (!CheckForApiResult(result?.ApiResult, $"Une erreur est survenue lors de la récupération des références"))
                    return null;

                if (result?.Result != null)
                {
                    return result.Result;
                }
                return null;
            }
            catch (Exception e)
            {
                LoggerService.Error(null, e, "LoadParcellesRefences");
                SendToast($"Une erreur est survenue lors de la récupération des références");
                return null;
            }
        }

        /// <summary>
        /// Search result only, not stored. It is gated on the agri references permission.
        /// </summary>
        public async Task<IEnumerable<ReferenceDownDto>> LoadVarietes(string searchText, long? idCulture, long? idSousFiliere)
        {
            try
            {
                if (!await IsPermissionAllowed(PermissionCode.ReferencesAgri))
                    return null;

                SetBusyMessage($"Chargement des références {searchText}...");
                var result = await _requestService.GetVarietes(searchText, idCulture, idSousFiliere).ConfigureAwait(false);
                if (!CheckForApiResult(result?.ApiResult, $"Une erreur est survenue lors de la récupération des références"))
                    return null;

                if (result?.Result != null)
                {
                    return result.Result;
                }
                return null;
            }
            catch (Exception e)
            {
                LoggerService.Error(null, e, "LoadAgriReferences");
                SendToast($"Une erreur est survenue lors de la récupération des références");
                return null;
            }
        }

        public async Task LoadProductReferences()
        {
            try
            {
                if (!await IsPermissionAllowed(PermissionCode.ProductReferences))
                    return;

                SetBusyMessage("Chargement des références produit...");
                var productResult = await _requestService.GetProductReferences().ConfigureAwait(false);
                if (!CheckForApiResult(productResult?.ApiResult, "Une erreur est survenue lors de la récupération des références"))
                    return;

                if (productResult?.Result != null)
                    await DatabaseService.SetProductReferences(productResult.Result).ConfigureAwait(false);
            }
            catch (Exception e)
            {
                LoggerService.Error(null, e, "LoadProductReferences");
                SendToast("Une erreur est survenue lors de la récupération des références");
            }
        }

        public async Task LoadReferencesCotation()
        {
            try
            {
                if (!await IsPermissionAllowed(PermissionCode.QuotationReferences))
                    return;

                SetBusyMessage("Chargement des références cotation...");
                var referenceCotationResult = await _requestService.GetReferenceCotation().ConfigureAwait(false);
                if (!CheckForApiResult(referenceCotationResult?.ApiResult, "Une erreur est survenue lors de la récupération des références"))
                    return;

                // Image ids are collected here but never passed on to the download.
                var imageIds = new List<long>();

                if (referenceCotationResult?.Result != null)
                {
                    // Products is read without a null check; a null list throws into the catch.
                    imageIds.AddRange(referenceCotationResult.Result.Products.Select(x => x.ProductImageId.GetValueOrDefault()));
                    await DatabaseService.SetReferenceCotation(referenceCotationResult.Result);
                }

                // Quotations are fetched only once the cotation references succeeded, since a
                // failure there returns early.
                var quotationResult = await _requestService.GetQuotations().ConfigureAwait(false);
                if (!CheckForApiResult(quotationResult?.ApiResult, "Une erreur est survenue lors de la récupération des cotations"))
                    return;

                if (quotationResult?.Result != null)
                {
                    imageIds.AddRange(quotationResult.Result.Contrats.Select(x => x.ProductImageId.GetValueOrDefault()));
                    imageIds.AddRange(quotationResult.Result.Contrats.Select(x => x.CompanyLogoId.GetValueOrDefault()));
                    // Unlike LoadQuotations, this passes true as the second argument.
                    await DatabaseService.SetQuotations(quotationResult.Result, true);
                }
            }
            catch (Exception e)
            {
                LoggerService.Error(null, e, "LoadReferencesCotation");
                SendToast("Une erreur est survenue lors de la récupération des références");
            }
        }

        public async Task LoadMyData(bool isPullToRefresh = false)
        {
            try
            {
                if (!await IsPermissionAllowed(PermissionCode.MyData))
                    return;

                SetBusyMessage("Chargement de mes données...");
                // Pull-to-refresh sends no date so the server returns everything instead of
                // changes only.
                var lastUpdatedDate = isPullToRefresh ? null : await DatabaseService.GetMyDatasLastUpdateDate();
                var result = await _requestService.GetMyData(lastUpdatedDate);
                if (!CheckForApiResult(result?.ApiResult, "Une erreur est survenue lors de la récupération des données utilisateur"))
                    return;

                if (result?.Result != null)
                {
                    await DatabaseService.SetMyDatas(result.Result);
                }
            }
            catch (Exception e)
            {
                LoggerService.Error(null, e, "LoadMyData");
                SendToast("Une erreur est survenue lors de la récupération des données utilisateur");
            }
        }

        public async Task LoadCompanies()
        {
            try
            {
                if (!await IsPermissionAllowed(PermissionCode.Companies))
                    return;

                SetBusyMessage("Chargement des références produit...");
                var productResult = await _requestService.GetCompanies().ConfigureAwait(false);
                if (!CheckForApiResult(productResult?.ApiResult, "Une erreur est survenue lors de la récupération des références"))
                    return;

                if (productResult?.Result != null)
                    await DatabaseService.SetCompanies(productResult.Result).ConfigureAwait(false);
            }
            catch (Exception e)
            {
                LoggerService.Error(null, e, "LoadCompanies");
                SendToast("Une erreur est survenue lors de la récupération des références");
            }
        }

        public async Task LoadHomePage(bool isMessageVisible = true, bool isPullToRefresh = false)
        {
            
            try
            {
                if (!await IsPermissionAllowed(PermissionCode.Home))
                    return;
                // This reads both the home and financial tile dates; a null result sends both as
                // null.
                var lastUpdatedDate = isPullToRefresh ? null : await DatabaseService.GetHomeLastUpdateDate().ConfigureAwait(false);

                // The home page can load silently when it runs as a background refresh.
                if (isMessageVisible)
                    SetBusyMessage("Chargement de l'accueil...");

                var homeResult = await _requestService.GetHome(lastUpdatedDate?.DateHome, lastUpdatedDate?.DateTileFinancial).ConfigureAwait(false);
                if (!CheckForApiResult(homeResult?.ApiResult, "Une erreur est survenue lors de la récupération de l'accueil"))
                    return;

                if (homeResult?.Result != null)
                {
                    await DatabaseService.SetHome(homeResult.Result, false).ConfigureAwait(false);

                    var imageIds = new List<long>();
                    if (homeResult.Result.ReferenceCotation != null)
                    {
                        var products = homeResult.Result.ReferenceCotation.Products;
                        if (products != null && products.Any())
                        {
                            imageIds.AddRange(products.Select(x => x.ProductImageId.GetValueOrDefault()));
                        }
                        var market = homeResult.Result.ReferenceCotation.Market;
                        if (market != null && market.Any())
                        {
                            imageIds.AddRange(market.Select(x => x.MarketImageId.GetValueOrDefault()));
                        }
                    }
                }

                // The agenda loads only when the home call succeeded, and its failure shows no
                // toast because the message is empty.
                var lastAgendaUpdate = await DatabaseService.GetAgendaLastUpdateDate().ConfigureAwait(false);
                var agendaResult = await _requestService.GetAgenda(lastAgendaUpdate).ConfigureAwait(false);
                if (!CheckForApiResult(agendaResult?.ApiResult, string.Empty))
                    return;

                if (agendaResult?.Result != null)
                {
                    await DatabaseService.SetAgenda(agendaResult.Result).ConfigureAwait(false);
                }
            }
            catch (Exception e)
            {
                LoggerService.Error(null, e, "LoadReferencesCotation");
                SendToast("Une erreur est survenue lors de la récupération des références");
            }
        }

        /// <summary>
        /// Downloads each distinct id one by one, skipping any that fail or return nothing, then
        /// stores all successful images in one insert.
        /// </summary>
        public async Task DownloadAndRegisterImage(IEnumerable<long> ids)
        {
            if (ids == null || !ids.Any())
                return;

            // Duplicates are removed so the same file is never requested twice in one call.
            var idsToDownload = ids?.Distinct();

            if (idsToDownload == null || !idsToDownload.Any())
                return;
            var images = new List<ImageFileDownDto>();
            foreach (var id in idsToDownload)
            {
                var image = await _requestService.DownloadFile(id, DocumentTypeEnum.Image);
                if (image?.ApiResult != ApiResult.Success)
                    continue;
                if (image?.Result == null)
                    continue;
                images.Add(image.Result);
            }
            if (!images.Any())
                return;
            var success = await DatabaseService.InsertImages(images);
        }

        /// <summary>
        /// Returns only the ids with no stored image, e.g. ids {1,2,3} with 2 stored gives {1,3}.
        /// Null input or a null image list gives null, not an empty list.
        /// </summary>
        public async Task<IEnumerable<long>> CheckWhichImageDownload(IEnumerable<long> ids)
        {
            if (ids == null || !ids.Any())
                return null;

            var images = await DatabaseService.GetImages();

            if (images == null)
                return null;

            // An empty store means every id must be downloaded.
            if (!images.Any())
                return ids;

            var imageIds = images.Select(x => x.Id).Distinct();

            if (!imageIds.Any())
                return ids;

            return ids.Except(imageIds);
        }

        public async Task LoadQuotations(bool isPullToRefresh = false)
        {
            
            try
            {
                if (!await IsPermissionAllowed(PermissionCode.Quotations))
                    return;

                SetBusyMessage("Chargement des cotations...");
                var lastUpdatedDate = isPullToRefresh ? null : await DatabaseService.GetQuotationsLastUpdateDate().ConfigureAwait(false);
                // The reference date is always read, even on pull-to-refresh, so references stay
                // incremental.
                var cotationRefsLastUpdate = await DatabaseService.GetQuotationsReferenceLastUpdateDate().ConfigureAwait(false);

                var referenceQuotationResult = await _requestService.GetQuotationReference(cotationRefsLastUpdate).ConfigureAwait(false);
                if (!CheckForApiResult(referenceQuotationResult?.ApiResult, "Une erreur est survenue lors de la récupération des références des cotations"))
                    return;

                // Stays null when no references arrive; it is created later only if contracts do.
                List<long> imageIds = null;
                if (referenceQuotationResult?.Result != null)
                {
                    imageIds = referenceQuotationResult.Result.Products.Select(x => x.ProductImageId.GetValueOrDefault()).ToList();
                    await DatabaseService.SetReferenceCotation(referenceQuotationResult.Result);
                }

                var result = await _requestService.GetQuotations(lastUpdatedDate).ConfigureAwait(false);
                if (!CheckForApiResult(result?.ApiResult, "Une erreur est survenue lors de la récupération des cotations"))
                    return;

                if (result?.Result != null)
                {
                    if (imageIds == null)
                        imageIds = new List<long>();

                    // Contrats is read without a null check.
                    imageIds.AddRange(result.Result.Contrats.Select(x => x.ProductImageId.GetValueOrDefault()));
                    imageIds.AddRange(result.Result.Contrats.Select(x => x.CompanyLogoId.GetValueOrDefault()));
                    await DatabaseService.SetQuotations(result.Result);
                }
            }
            catch (Exception e)
            {
                LoggerService.Error(null, e, "LoadQuotations");
                SendToast("Une erreur est survenue lors de la récupération des cotations");
            }
        }

        public async Task LoadQuotations(string id)
        {
            
            try
            {
                if (!await IsPermissionAllowed(PermissionCode.Quotations))
                    return;
                // Passed to the database write to tag this single-contract update.
                const string methode = "LoadQuotations.WithId";
                SetBusyMessage("Chargement d'une cotation...");
                var result = await _requestService.GetQuotations(id).ConfigureAwait(false);
                if (!CheckForApiResult(result?.ApiResult, "Une erreur est survenue lors de la récupération des cotations"))
                    return;

                if (result?.Result != null)
                {
                    await DatabaseService.SetQuotationsContrat(result.Result, methode);
                }
            }
            catch (Exception e)
            {
                LoggerService.Error(null, e, "LoadQuotations");
                SendToast("Une erreur est survenue lors de la récupération des cotations");
            }
        }

        public async Task LoadOffers(int? harvestYear = null, bool isPullToRefresh = false)
        {
            try
            {
                if (!await IsPermissionAllowed(PermissionCode.OfferList))
                    return;

                SetBusyMessage("Chargement des offres...");
                var lastUpdatedDate = isPullToRefresh ? null : await DatabaseService.GetOffersLastUpdateDate().ConfigureAwait(false);
                // A null year means the selected default harvest year; the same year is used for
                // both fetch and storage so they stay paired.
                var result = await _requestService.GetOffers(lastUpdatedDate, harvestYear.GetValueOrDefault(_preferencesHelper.SelectedDefaultHarvestYear)).ConfigureAwait(false);
                if (!CheckForApiResult(result?.ApiResult, "Une erreur est survenue lors de la récupération des offres"))
                    return;

                if (result?.Result != null)
                {
                    await DatabaseService.SetOffers(result.Result, harvestYear.GetValueOrDefault(_preferencesHelper.SelectedDefaultHarvestYear));
                }
            }
            catch (Exception e)
            {
                LoggerService.Error(null, e, "LoadOffers");
                SendToast("Une erreur est survenue lors de la récupération des offres");
            }
        }

        public async Task<DataResult<OfferDetailsDownDto>> LoadOfferDetails(long offerId, long typeId, long actionId, long companyId)
        {
            try
            {
                if (!await IsPermissionAllowed(PermissionCode.OfferList))
                    return null;

                // The API result is returned to the caller unchecked, so no toast is shown on
                // failure here; the caller must inspect it.
                var result = await _requestService.GetOfferDetails(offerId, typeId, actionId, companyId);

                if (result?.Result != null)
                {
                    await DatabaseService.SetOfferDetails(result.Result);
                }

                return result;
            }
            catch (Exception e)
            {
                LoggerService.Error(null, e, "LoadOfferDetails");
                SendToast("Une erreur est survenue lors de la récupération des offres");
                return null;
            }
        }

        public async Task LoadContracts(int? harvestYear = null, bool isPullToRefresh = false)
        {
            try
            {
                if (!await IsPermissionAllowed(PermissionCode.ContractList))
                    return;

                SetBusyMessage("Chargement des contrats...");
                var lastUpdatedDate = isPullToRefresh ? null : await DatabaseService.GetContractsLastUpdateDate().ConfigureAwait(false);
                var result = await _requestService.GetContracts(lastUpdatedDate, harvestYear.GetValueOrDefault(_preferencesHelper.SelectedDefaultHarvestYear)).ConfigureAwait(false);
                if (!CheckForApiResult(result?.ApiResult, "Une erreur est survenue lors de la récupération des contrats"))
                    return;

                if (result?.Result != null)
                {
                    await DatabaseService.SetContracts(result.Result, harvestYear.GetValueOrDefault(_preferencesHelper.SelectedDefaultHarvestYear));
                }
            }
            catch (Exception e)
            {
                LoggerService.Error(null, e, "LoadContracts");
                SendToast("Une erreur est survenue lors de la récupération des contrats");
            }
        }

        public async Task LoadContractsTC(int? harvestYear = null, bool isPullToRefresh = false)
        {
            try
            {
                if (!await IsPermissionAllowed(PermissionCode.ContractList))
                    return;

                SetBusyMessage("Chargement des contrats...");
                var lastUpdatedDate = isPullToRefresh ? null : await DatabaseService.GetContractsTCLastUpdateDate().ConfigureAwait(false);
                // The 0 and the TC user type select the trade-commodities contract list from the
                // shared endpoint.
                var result = await _requestService.GetContracts(lastUpdatedDate, harvestYear.GetValueOrDefault(_preferencesHelper.SelectedDefaultHarvestYear), 0, UtilisateurType.TradeCommodities).ConfigureAwait(false);
                if (!CheckForApiResult(result?.ApiResult, "Une erreur est survenue lors de la récupération des contrats"))
                    return;

                if (result?.Result != null)
                {
                    await DatabaseService.SetContractsTC(result.Result, harvestYear.GetValueOrDefault(_preferencesHelper.SelectedDefaultHarvestYear));
                }
            }
            catch (Exception e)
            {
                LoggerService.Error(null, e, "LoadContracts");
                SendToast("Une erreur est survenue lors de la récupération des contrats");
            }
        }

        public async Task LoadAgriDeliveries(int? harvestYear = null, bool isPullToRefresh = false)
        {
            try
            {
                if (!await IsPermissionAllowed(PermissionCode.MyData))
                    return;

                SetBusyMessage("Chargement des livraisons...");
                var lastUpdatedDate = isPullToRefresh ? null : await DatabaseService.GetDeliveriesLastUpdateDate().ConfigureAwait(false);
                var result = await _requestService.GetDeliveries(lastUpdatedDate, harvestYear.GetValueOrDefault(_preferencesHelper.SelectedDefaultHarvestYear)).ConfigureAwait(false);
                if (!CheckForApiResult(result?.ApiResult, "Une erreur est survenue lors de la récupération des livraisons"))
                    return;

                if (result?.Result != null)
                {
                    await DatabaseService.SetDeliveries(result.Result, true, harvestYear.GetValueOrDefault(_preferencesHelper.SelectedDefaultHarvestYear));
                }
            }
            catch (Exception e)
            {
                LoggerService.Error(null, e, "LoadAgriDeliveries");
                SendToast("Une erreur est survenue lors de la récupération des livraisons");
            }
        }

        public async Task LoadDeliveriesTC(bool isPullToRefresh = false)
        {
            try
            {
                if (!await IsPermissionAllowed(PermissionCode.MyData))
                    return;

                SetBusyMessage("Chargement des livraisons...");
                var lastUpdatedDate = isPullToRefresh ? null : await DatabaseService.GetDeliveriesTCLastUpdateDate().ConfigureAwait(false);
                // Deliveries for TC are not scoped by harvest year; both numeric arguments are 0.
                var result = await _requestService.GetDeliveries(lastUpdatedDate, 0, 0, UtilisateurType.TradeCommodities).ConfigureAwait(false);
                if (!CheckForApiResult(result?.ApiResult, "Une erreur est survenue lors de la récupération des livraisons"))
                    return;

                if (result?.Result != null)
                {
                    await DatabaseService.SetDeliveriesTC(result.Result, true);
                }
            }
            catch (Exception e)
            {
                LoggerService.Error(null, e, "LoadAgriDeliveries");
                SendToast("Une erreur est survenue lors de la récupération des livraisons");
            }
        }

        public async Task LoadOperations(int? harvestYear = null, bool isPullToRefresh = false)
        {
            try
            {
                if (!await IsPermissionAllowed(PermissionCode.OperationList))
                    return;

                SetBusyMessage("Chargement des opérations techniques...");
                var lastUpdatedDate = isPullToRefresh ? null : await DatabaseService.GetOperationssLastUpdateDate().ConfigureAwait(false);
                var result = await _requestService.GetOperations(lastUpdatedDate, harvestYear.GetValueOrDefault(_preferencesHelper.SelectedDefaultHarvestYear)).ConfigureAwait(false);
                if (!CheckForApiResult(result?.ApiResult, "Une erreur est survenue lors de la récupération des opérations techniques"))
                    return;

                if (result?.Result != null)
                {
                    await DatabaseService.SetOperations(result.Result, true, harvestYear.GetValueOrDefault(_preferencesHelper.SelectedDefaultHarvestYear));
                }
            }
            catch (Exception e)
            {
                LoggerService.Error(null, e, "LoadOperations");
                SendToast("Une erreur est survenue lors de la récupération des opérations techniques.");
            }
        }

        public async Task LoadMarges()
        {
            try
            {
                if (!await IsPermissionAllowed(PermissionCode.Marging))
                    return;

                SetBusyMessage("Chargement des marges...");
                var result = await _requestService.GetMarges();
                if (!CheckForApiResult(result?.ApiResult, "Une erreur est survenue lors de la récupération des marges"))
                    return;

                if (result?.Result != null)
                {
                    await DatabaseService.SetMarges(result.Result).ConfigureAwait(false);
                }
            }
            catch (Exception e)
            {
                LoggerService.Error(null, e, "LoadMarges");
                SendToast("Une erreur est survenue lors de la récupération des marges");
            }
        }


        public async Task LoadPrices()
        {
            try
            {
                if (!await IsPermissionAllowed(PermissionCode.Prices))
                    return;

                SetBusyMessage("Chargement des marges...");
                var result = await _requestService.GetPrices().ConfigureAwait(false);
                if (!CheckForApiResult(result?.ApiResult, "Une erreur est survenue lors de la récupération de la feuille de prix"))
                    return;

                if (result?.Result != null)
                {
                    await DatabaseService.SetPrices(result.Result).ConfigureAwait(false);
                }
            }
            catch (Exception e)
            {
                LoggerService.Error(null, e, "LoadPrices");
                SendToast("Une erreur est survenue lors de la récupération de la feuille de prix");
            }
        }

        public async Task LoadDeliverySummaries(int? harvestYear = null, bool isPullToRefresh = false)
        {
            try
            {
                if (!await IsPermissionAllowed(PermissionCode.MyData))
                    return;

                SetBusyMessage("Chargement des synthèses livraisons...");
                // The summary date is taken per harvest year, so each year refreshes on its own.
                var updatedDate = isPullToRefresh ? null : await DatabaseService.GetSummaryDeliveriesLastUpdateDate(harvestYear.GetValueOrDefault(_preferencesHelper.SelectedDefaultHarvestYear));
                var result = await _requestService.GetDeliveriesSummary(updatedDate, harvestYear.GetValueOrDefault(_preferencesHelper.SelectedDefaultHarvestYear));
                if (!CheckForApiResult(result?.ApiResult, "Une erreur est survenue lors de la récupération des synthèses"))
                    return;

                if (result?.Result != null)
                {
                    await DatabaseService.SetSummaryDeliveries(result.Result);
                }
            }
            catch (Exception e)
            {
                LoggerService.Error(null, e, "LoadDeliverySummaries");
                SendToast("Une erreur est survenue lors de la récupération des synthèses");
            }
        }

        /// <summary>
        /// Errors are logged but shown to no one; the caller gets null.
        /// </summary>
        public async Task<DataResult<CeretraceDownDto>> LoadBL(int harvestYear)
        {
            try
            {
                if (!await IsPermissionAllowed(PermissionCode.Ceretrace))
                    return null;

                var result = await _requestService.GetBL(harvestYear);
                if (result?.Result != null)
                    await DatabaseService.SetCeretraceFirstPart(harvestYear, result.Result);
                return result;
            }
            catch (Exception e)
            {
                LoggerService.Error(null, e, "LoadBL");
                return null;
            }
        }

        /// <summary>
        /// A null or failed result returns false. An expired token shows its own toast and then the
        /// given message too. An empty message suppresses the generic toast.
        /// </summary>
        public bool CheckForApiResult(ApiResult? result, string message)
        {
            if (result == ApiResult.TokenExpired)
                SendToast("Votre session a expiré");

            if (result != ApiResult.Success && !string.IsNullOrEmpty(message))
                SendToast(message);

            return result == ApiResult.Success;
        }

        public void SendToast(string message)
        {
            // Screens subscribe with these sender and message names; renaming the constants breaks
            // the link.
            MessagingCenter.Send(nameof(Constants.FunctionnalitiesNames.Toast), nameof(Constants.ToastMessages.Send), message);
        }

        public void SetBusyMessage(string message)
        {
            MessagingCenter.Send(nameof(Constants.FunctionnalitiesNames.BusyMessage), nameof(Constants.ToastMessages.Set), message);
        }

        public void SetProgress(float progress)
        {
            // Progress is a 0 to 1 fraction.
            MessagingCenter.Send(nameof(Constants.FunctionnalitiesNames.Progress), nameof(Constants.ToastMessages.Set), progress);
        }
    }
}
