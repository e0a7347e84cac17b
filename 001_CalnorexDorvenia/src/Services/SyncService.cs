/*
 * Pulls reference and business data from a remote request service and stores it through a database
 * service, reporting progress, busy text and error toasts to the UI through Xamarin.Forms
 * MessagingCenter instead of return values. The batch methods await one loader after another, so
 * each step starts only after the previous one returned. SyncFromNotification instead picks one
 * loader per pending notification and then deletes that notification. The loaders shown here share
 * one pattern: check a permission, announce a busy message, request data (often only what changed
 * since a locally stored date), validate the ApiResult, persist non-null results, and catch and
 * log any exception.
 */
using Calnorex.Dorvenia.Commons;
using Calnorex.Dorvenia.Commons.Enums;
using Calnorex.Dorvenia.Helpers.Interfaces;
using Calnorex.Dorvenia.Model.BusinessModel;
using Calnorex.Dorvenia.Model.DTOs.Down;
using Calnorex.Dorvenia.Model.Entities;
using Calnorex.Dorvenia.Services.Interfaces;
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
        /// <summary>
        /// Every catch block in this class passes its method name to this logger, so log entries
        /// can be traced to the failing loader.
        /// </summary>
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
        /// Progress is sent before each step as a fraction from 0.01 to 1. The preferences Sync
        /// flag is cleared only after every awaited step has returned; if a step throws, the method
        /// stops and the flag stays set.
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
        /// Permissions are loaded first, before the agricultural loaders run. The last progress
        /// value this method sends is 0.8.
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
            SetBusyMessage(string.Empty);
        }

        /// <summary>
        /// Null harvest years let each loader choose its own year; for LoadDeliverySummaries that
        /// is SelectedDefaultHarvestYear. LoadMyData(false) requests only the changes since the
        /// stored last-update date.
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
        /// Notifications are handled one at a time, in order. Each notification selects at most one
        /// loader.
        /// </summary>
        public async Task SyncFromNotification(IEnumerable<NotificationEntity> toSync)
        {
            foreach (var item in toSync)
            {
                var year = item.HarvestYear;
                // Type is lower-cased and trimmed, so "Contrats " matches "contrats". A type
                // matching no case loads nothing, but its notification is still deleted below.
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
                        // This break leaves only the switch, not the loop, so a notification
                        // skipped because of the mode is still deleted.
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
                        // After the home page data is reloaded, subscribers are told to refresh
                        // the home screen.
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
                        // Same gating as the other agricultural cases, written as a positive
                        // condition.
                        if (_preferencesHelper.IsModeAgri)
                            await LoadMyData();
                        break;
                }
                // Deletion is keyed by type and harvest year and runs whether or not the loader
                // succeeded, because the loaders here swallow their own exceptions.
                await DatabaseService.DeleteNotification(item.Type, item.HarvestYear);
            }
        }

        /// <summary>
        /// A null server date means a full reset: truncate the local data, then load it. Otherwise
        /// the method loads when the server date is newer or no local date exists. Example: server
        /// 10:00 and local 09:00 loads; local 10:00 skips. The explicit HasValue test is needed
        /// because comparing with a null local date yields false.
        /// </summary>
        private async Task LoadIfNeeded(DateTime? lastUpdate, DateTime? localLastUpdate, 
            Func<Task> load, Func<Task> truncate)
        {
            if (lastUpdate == null)
            {
                await truncate();
                await load();
                return;
            }
            if (lastUpdate > localLastUpdate || !localLastUpdate.HasValue)
            {
                await load();
                return;
            }
        }

        public async Task LoadMyData(bool isPullToRefresh = false)
        {
            try
            {
                if (!await IsPermissionAllowed(PermissionCode.MyData))
                    return;

                SetBusyMessage("Chargement de mes données...");
                // Pull-to-refresh passes a null date, which asks for the full data set instead of
                // only the changes.
                var lastUpdatedDate = isPullToRefresh ? null : await DatabaseService.GetMyDatasLastUpdateDate();
                var result = await _requestService.GetMyData(lastUpdatedDate);
                // On failure CheckForApiResult has already shown the toast, so this method just
                // returns.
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

        /// <summary>
        /// Each distinct id is downloaded separately and in sequence. Example: [5, 5, 7] makes two
        /// requests. All successful images are inserted in a single batch at the end.
        /// </summary>
        public async Task DownloadAndRegisterImage(IEnumerable<long> ids)
        {
            if (ids == null || !ids.Any())
                return;

            var idsToDownload = ids?.Distinct();

            if (idsToDownload == null || !idsToDownload.Any())
                return;
            var images = new List<ImageFileDownDto>();
            foreach (var id in idsToDownload)
            {
                var image = await _requestService.DownloadFile(id, DocumentTypeEnum.Image);
                // Failed or empty downloads are skipped without a toast, so one bad id does not
                // block the others.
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
        /// Returns the requested ids that are not already stored. Example: ids [1, 2, 3] with
        /// stored [2] gives [1, 3]. It returns null for empty input or a null image list, and the
        /// ids unchanged when nothing is stored.
        /// </summary>
        public async Task<IEnumerable<long>> CheckWhichImageDownload(IEnumerable<long> ids)
        {
            if (ids == null || !ids.Any())
                return null;

            var images = await DatabaseService.GetImages();

            if (images == null)
                return null;

            if (!images.Any())
                return ids;

            var imageIds = images.Select(x => x.Id).Distinct();

            if (!imageIds.Any())
                return ids;

            // Except is evaluated lazily, so the database snapshot is compared with the ids when
            // the caller enumerates the result. Except also drops duplicate ids.
            return ids.Except(imageIds);
        }

        /// <summary>
        /// Unlike the other loaders, this one returns the raw result to the caller and does not
        /// check its ApiResult or show a toast on API failure. It returns null when permission is
        /// denied or an exception occurs.
        /// </summary>
        public async Task<DataResult<OfferDetailsDownDto>> LoadOfferDetails(long offerId, long typeId, long actionId, long companyId)
        {
            try
            {
                if (!await IsPermissionAllowed(PermissionCode.OfferList))
                    return null;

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
                    // ConfigureAwait(false) lets the continuation run off the UI thread. Nothing
                    // after it in the try block touches the UI.
                    await DatabaseService.SetMarges(result.Result).ConfigureAwait(false);
                }
            }
            catch (Exception e)
            {
                LoggerService.Error(null, e, "LoadMarges");
                SendToast("Une erreur est survenue lors de la récupération des marges");
            }
        }


        /// <summary>
        /// A null year falls back to SelectedDefaultHarvestYear for both the date lookup and the
        /// request, so both refer to the same year. Example: null with a default of 2023 reads the
        /// 2023 date and requests 2023.
        /// </summary>
        public async Task LoadDeliverySummaries(int? harvestYear = null, bool isPullToRefresh = false)
        {
            try
            {
                if (!await IsPermissionAllowed(PermissionCode.MyData))
                    return;

                SetBusyMessage("Chargement des synthèses livraisons...");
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
        /// Stores the result as the first part of the data for that harvest year. Unlike the other
        /// loaders, this one sets no busy message and shows no toast on error. It returns null when
        /// permission is denied or an exception occurs.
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
        /// A null result counts as failure. An expired token shows its own toast and then the
        /// caller's message, if one is given, so two toasts appear. An empty message suppresses
        /// only the generic toast.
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
            // Subscribers must listen with the same sender and message names from Constants, or
            // the toast is never shown.
            MessagingCenter.Send(nameof(Constants.FunctionnalitiesNames.Toast), nameof(Constants.ToastMessages.Send), message);
        }

        public void SetBusyMessage(string message)
        {
            MessagingCenter.Send(nameof(Constants.FunctionnalitiesNames.BusyMessage), nameof(Constants.ToastMessages.Set), message);
        }

        public void SetProgress(float progress)
        {
            // Progress is a fraction between 0 and 1, sent under the progress channel name with
            // the same Set message name used for busy text.
            MessagingCenter.Send(nameof(Constants.FunctionnalitiesNames.Progress), nameof(Constants.ToastMessages.Set), progress);
        }
    }
}
