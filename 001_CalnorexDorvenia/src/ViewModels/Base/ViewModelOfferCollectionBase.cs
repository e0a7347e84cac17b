/*
 * Drives what happens after the user picks an offer in a list: CallBottomSheet shows a bottom
 * sheet for the item, then for an action or an objective deletion resolves the company via
 * AskForCompany before running MakeAction or DeleteObjectif. MakeAction routes on the action's
 * short name to a contract download, the deliveries page, or loading offer details and opening the
 * subscription page, while DeleteObjectif posts the deletion and opens the summary page. IsBusy is
 * switched on and off around the awaited service calls, and _syncService comes from the base
 * class.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Calnorex.Dorvenia.Commons;
using Calnorex.Dorvenia.Commons.Enums;
using Calnorex.Dorvenia.Model.CustomObjects;
using Calnorex.Dorvenia.Model.EntityWrappers;
using Calnorex.Dorvenia.Services.Interfaces;
using PageUpX.Core.Log;
using Prism.Navigation;
using Calnorex.Dorvenia.Helpers.Interfaces;

namespace Calnorex.Dorvenia.ViewModels.Base
{
    public class ViewModelOfferCollectionBase : ViewModelCompanyBase
    {
        private readonly IRequestService _requestService;

        public ViewModelOfferCollectionBase(INavigationService navigationService, IAlertDialogService alertDialogService,
            IDatabaseService databaseService, IPuxLogger puxLogger, ISyncService syncService, IRequestService requestService,
            IPreferencesHelper preferencesHelper) : base(navigationService, alertDialogService, databaseService, puxLogger,
            syncService, requestService, preferencesHelper)
        {
            _requestService = requestService;
        }

        /// <summary>
        /// IsBusy stays set for the whole base initialization, and an exception from it is logged
        /// and swallowed rather than rethrown.
        /// </summary>
        protected override async Task InitializeAsync(INavigationParameters parameters)
        {
            try
            {
                IsBusy = true;
                await base.InitializeAsync(parameters);
            }
            catch (Exception e)
            {
                LoggerService.Error(null, e);
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Returns the item, with CompanyId set where one was resolved, or null when the caller
        /// must stop; items whose TypeShortName is not "OF" come back unchanged.
        /// </summary>
        protected async Task<OfferGroupItemEntityWrapper> AskForCompany(OfferGroupItemEntityWrapper item)
        {
            if (item.TypeShortName == "OF")
            {
                var availableCompanyIds = item.OfferCompanyIds;
                // With exactly one allowed company it is assigned without asking; a null id list
                // gives a null count, so it falls to the else branch and returns null at the end.
                if (availableCompanyIds?.Count() == 1)
                {
                    //Profil avec une seul exploitation
                    item.CompanyId = availableCompanyIds.First();
                }
                else
                {
                    if (availableCompanyIds?.Count() > 1)
                    {
                        // An unset or zero folder means the companies of every folder are loaded.
                        var folderId = PreferencesHelper.SelectedFolderId ?? 0;
                        //Profil avec plusieurs exploitations 
                        var companies = folderId != 0 
                            ? await DatabaseService.GetCompanies(folderId)
                            : await DatabaseService.GetCompanies();

                        // With one or no stored company the picker is skipped and the item is
                        // returned without a company assigned here.
                        if (companies?.Count() > 1)
                        {
                            // The picker lists only stored companies whose id is in the offer's
                            // allowed ids; for example, allowed ids 3 and 7 against stored
                            // companies 3, 5 and 7 show 3 and 7.
                            var dialogResult = await AlertDialogService.PickerListAsync(AlertDialogService, _syncService,
                                DatabaseService, null, "Sélectionner une exploitation",
                                companies.Where(x => availableCompanyIds.Contains(x.CompanyId))
                                    .Select(x => new PickerListItem(x)), false);
                            // A dialog without picker items, as when it is dismissed, ends the
                            // flow.
                            if (dialogResult?.PickerItems == null)
                                return null;

                            // Closing the picker with nothing selected shows a mandatory-selection
                            // error and returns null.
                            if (dialogResult.PickerItems.Any(x => x.IsSelected))
                            {
                                var po = dialogResult.PickerItems.First(x => x.IsSelected);
                                // Id is a nullable value and is read with .Value, so a selected
                                // entry without an id throws here.
                                item.CompanyId = po.Id.Value;
                                item.CompanyName = po.Text;
                            }
                            else
                            {
                                await AlertDialogService.AlertError("Erreur",
                                    "La sélection d'une exploitation est obligatoire.", true);
                                return null;
                            }
                        }
                    }
                    else
                    {
                        return null;
                    }
                }
            }

            return item;
        }

        /// <summary>
        /// IsBusy is cleared before waiting on the user, and a null dialog result ends the call;
        /// result kinds other than the two handled below do nothing.
        /// </summary>
        protected async Task CallBottomSheet(OfferGroupItemEntityWrapper item, bool isFromOffer = false,
            long? calnorexId = null)
        {
            IsBusy = false;
            var dialogResult = await AlertDialogService.BottomSheet(item);
            if (dialogResult == null)
                return;

            switch (dialogResult.Result)
            {
                case BottomSheetEnumResult.Action:
                    // A null from AskForCompany means no company was chosen, so the action is not
                    // run.
                    if (await AskForCompany(item) != null)
                        await MakeAction(item, dialogResult.ActionId.Value, calnorexId, isFromOffer);
                    break;

                case BottomSheetEnumResult.DeleteObjectif:
                    if (await AskForCompany(item) != null)
                        await DeleteObjectif(item, dialogResult.ObjectifEntity, isFromOffer);
                    break;
            }
        }

        protected async Task MakeAction(OfferGroupItemEntityWrapper item, long actionId, long? calnorexContractId = null,
            bool isFromOffer = false)
        {
            IsBusy = true;
            var actions = await DatabaseService.GetActions();
            // The action is matched on ReferenceId; an unknown id gives a null ShortName and so
            // takes the default branch.
            var selectedAction = actions?.FirstOrDefault(x => x.ReferenceId == actionId);

            switch (selectedAction?.ShortName)
            {
                case "DOC":
                    // Only the "DOC" action uses the contract id passed in; it may be null, which
                    // ends in the error alert.
                    await DownloadAndDisplayContractFile(calnorexContractId);
                    break;
                case "LIV":
                    await NavigationService.NavigateAsync(NavigationKey.Deliveries);
                    break;
                default:
                {
                    // A non-null result with a null Result is handed to CheckForApiResult and ends
                    // here; a null result falls back to checking locally stored details; otherwise
                    // navigation proceeds.
                    var result = await _syncService.LoadOfferDetails(item.Id, item.TypeId, actionId, item.CompanyId);
                    IsBusy = false;
                    if (result != null)
                    {
                        if (result.Result == null)
                        {
                            await this.CheckForApiResult(result);
                            return;
                        }
                    }
                    else if (!(await DatabaseService.IsOfferDetailsAvailable(item.Id)))
                    {
                        await AlertDialogService.AlertError("Offre",
                            "Le détail n'est pas disponible actuellement. Veuillez essayer ultérieurement.", true);
                        return;
                    }

                    // isRemoveObjAction false tells the subscription page this is an action, as
                    // opposed to the objective deletion flow below.
                    var navParams = new NavigationParameters
                    {
                        { "isRemoveObjAction", false },
                        { "isFromOffer", isFromOffer },

                        { "offerId", item.Id },
                        { "title", item.Title },
                        { "companyId", item.CompanyId },
                        { "companyName", item.CompanyName },
                        { "actionId", actionId },
                        { "typeId", item.TypeId },
                    };

                    await NavigationService.NavigateAsync("OfferSubscriptionPage", navParams);
                    break;
                }
            }

            // Reached after the "DOC" and "LIV" branches and after navigation; the early returns
            // above have already cleared IsBusy.
            IsBusy = false;
        }

        /// <summary>
        /// Builds a minimal details wrapper from the objective's OfferId and the item's TypeId and
        /// posts it with the item's delete-objective action id and the objective's CalnorexId; a
        /// null ActionDeleteObjectifId throws at .Value.
        /// </summary>
        protected async Task DeleteObjectif(OfferGroupItemEntityWrapper item,
            Model.Entities.Base.BaseObjectifEntity objectif, bool isFromOffer = false)
        {
            IsBusy = true;

            var wrapper = new OfferDetailsWrapper(
                new Model.Entities.OfferDetailsEntity(objectif.OfferId, item.TypeId), null, null);
            var result = await _requestService.SendOfferPostValidation(wrapper, null, item.ActionDeleteObjectifId.Value,
                objectif.CalnorexId);
            IsBusy = false;
            // When CheckForApiResult returns false, the summary page is not opened.
            if (!await this.CheckForApiResult(result))
                return;

            // The summary page gets the server's result and the same wrapper that was posted, plus
            // the ids needed to display the deletion.
            var navParams = new NavigationParameters
            {
                { "isRemoveObjAction", true },
                { "isFromOffer", isFromOffer },

                { "result", result.Result },
                { "offer", wrapper },

                { "companyId", item.CompanyId },
                { "companyName", item.CompanyName },
                { "actionId", item.ActionDeleteObjectifId },
                { "objectifId", objectif.CalnorexId },
            };

            await NavigationService.NavigateAsync("OfferSubscriptionSummaryPage", navParams);
        }

        /// <summary>
        /// A missing id, a null download or a non-success result all end in the same error alert,
        /// and exceptions are logged and then shown with that alert.
        /// </summary>
        protected async Task DownloadAndDisplayContractFile(long? calnorexContractId)
        {
            try
            {
                if (calnorexContractId.HasValue)
                {
                    var file =
                        await _requestService.DownloadFile(calnorexContractId.Value, DocumentTypeEnum.Contrat);
                    if (file?.ApiResult == ApiResult.Success)
                    {
                        // On Android the file is handed to the system launcher; other platforms
                        // open it in the app's PdfReader page with the current Title.
                        if (DeviceInfo.Platform == DevicePlatform.Android)
                        {
                            await Launcher.OpenAsync(new OpenFileRequest
                            {
                                File = new ReadOnlyFile(file.Result.FileName)
                            });
                        }
                        else
                        {
                            await NavigationService.NavigateAsync("PdfReader", new NavigationParameters
                            {
                                { "filepath", file.Result.FileName },
                                { "title", Title },
                            });
                        }

                        // Returning here skips the error alert that follows.
                        return;
                    }
                }

                await AlertDialogService.AlertError("Erreur", "Le document ne peut pas être affiché actuellement.",
                    true);
            }
            catch (Exception e)
            {
                LoggerService.Error(null, e);
                await AlertDialogService.AlertError("Erreur", "Le document ne peut pas être affiché actuellement.",
                    true);
            }
        }
    }
}
