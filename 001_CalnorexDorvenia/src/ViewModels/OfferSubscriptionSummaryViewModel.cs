/*
 * Drives a summary screen where a user reviews an offer subscription, opens the contract preview
 * or the terms document, ticks the offer's checkboxes and confirms. InitializeAsync copies
 * navigation parameters into fields and wraps the received checkboxes, ordered by position. The
 * commands share the IsBusy flag, so a command started while another one or the initialisation is
 * running returns at once. Validation checks the required checkboxes, asks the user to
 * authenticate by password or fingerprint, and sends the confirmation through the request service.
 * Depending on CheckForApiResult, it may then queue the request in the data transfer stack or show
 * the returned message, before navigating back a number of levels set by the received flags.
 */
using Calnorex.Dorvenia.Commons.Enums;
using Calnorex.Dorvenia.Model.DTOs.Down;
using Calnorex.Dorvenia.Services.Interfaces;
using Prism.Commands;
using Prism.Navigation;
using ReactiveUI;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;

namespace Calnorex.Dorvenia.ViewModels
{
    public class OfferSubscriptionSummaryViewModel : ViewModelBase
    {
        private IDataTransferStackService _dataTransferStackService;
        private readonly IEncryptionHelper _encryptionHelper;
        private IRequestService _requestService;
        private ISyncService _syncService;

        /// <summary>
        /// Offer passed under "offer"; it is sent with the confirmation, and its
        /// Details.IsDefferedAvailable decides whether a confirmation can be stored in the transfer
        /// stack.
        /// </summary>
        Model.EntityWrappers.OfferDetailsWrapper _offer;
        long _actionId;
        /// <summary>
        /// Stays null when "objectifId" is absent from the parameters, and is passed as is to the
        /// confirmation and to the stack entity.
        /// </summary>
        long? _objectifId;
        long _companyId;
        string _companyName;
        /// <summary>
        /// When true, validation navigates back one level further than otherwise.
        /// </summary>
        bool _isFromOffer = false;
        /// <summary>
        /// When true, the confirmation is sent without a company id, cancelling pops a single page,
        /// and validation navigates back one level less.
        /// </summary>
        bool _isRemoveObjectifAction;
        OfferValidationDownDto _item;
        ObservableCollection<Model.EntityWrappers.OfferValidationCheckboxWrapper> _checkboxes;
        public OfferSubscriptionSummaryViewModel(INavigationService navigationService, IAlertDialogService alertDialogService, IDatabaseService databaseService, IEncryptionHelper encryptionHelper, PageUpX.Core.Log.IPuxLogger puxLogger, IDataTransferStackService dataTransferStackService, IRequestService requestService, ISyncService syncService, Helpers.Interfaces.IPreferencesHelper preferencesHelper) : base(navigationService, alertDialogService, databaseService, puxLogger, preferencesHelper)
        {
            Title = "Récapitulatif";
            _dataTransferStackService = dataTransferStackService;
            _encryptionHelper = encryptionHelper;
            _requestService = requestService;
            _syncService = syncService;


            // DelegateCommand takes a plain action, so these async lambdas are never awaited by
            // the command; each Execute method therefore catches and logs its own exceptions.
            OnShowContractCommand = new DelegateCommand(async () => await ExecuteOnShowContractCommand());
            OnShowCGUCommand = new DelegateCommand(async () => await ExecuteOnShowCGUCommand());
            OnCancelCommand = new DelegateCommand(async () => await ExecuteOnCancelCommand());
            OnValidateCommand = new DelegateCommand(async () => await ExecuteOnValidateCommand());
        }
        protected override async Task InitializeAsync(INavigationParameters parameters)
        {
            try
            {
                IsBusy = true;
                await base.InitializeAsync(parameters);

                // The four main values are read with GetValue, while the optional flags and
                // objective id below use TryGetValue so their fields keep their defaults when a
                // key is missing.
                _actionId = parameters.GetValue<long>("actionId");
                _companyId = parameters.GetValue<long>("companyId");
                _offer = parameters.GetValue<Model.EntityWrappers.OfferDetailsWrapper>("offer");
                _companyName = parameters.GetValue<string>("companyName");
                Item = parameters.GetValue<OfferValidationDownDto>("result");

                // Example: with no "isRemoveObjAction" key, TryGetValue returns false and the flag
                // is set to false.
                _isRemoveObjectifAction = parameters.TryGetValue<bool>("isRemoveObjAction", out bool isRemoveObjAction) ? isRemoveObjAction : false;
                
                if (parameters.TryGetValue<long>("objectifId", out long objectifId))
                    _objectifId = objectifId;
                if (parameters.TryGetValue<bool>("isFromOffer", out bool isFromOffer))
                    _isFromOffer = isFromOffer;

                if(!string.IsNullOrEmpty(_companyName))
                    SubTitle = _companyName;

                // Wrappers are built only when the result has at least one checkbox, sorted by
                // ascending Position. Otherwise Checkboxes stays null, IsCompleted lets validation
                // through, and null is what gets sent with the confirmation.
                if (Item?.Checkboxes?.Any() == true)
                    Checkboxes = new ObservableCollection<Model.EntityWrappers.OfferValidationCheckboxWrapper>(from x in Item.Checkboxes.OrderBy(x => x.Position) select new Model.EntityWrappers.OfferValidationCheckboxWrapper(x));
            }
            catch (Exception ex)
            {
                // Fields assigned before the failure keep their values; IsBusy is still cleared in
                // finally.
                LoggerService.Error(ex: ex);
            }
            finally
            {
                IsBusy = false;
            }
        }

        public OfferValidationDownDto Item
        {
            get => _item;
            set => this.RaiseAndSetIfChanged(ref _item, value);
        }

        public ObservableCollection<Model.EntityWrappers.OfferValidationCheckboxWrapper> Checkboxes
        {
            get => _checkboxes;
            set => this.RaiseAndSetIfChanged(ref _checkboxes, value);
        }



        public DelegateCommand OnShowContractCommand { get; private set; }
        private async Task ExecuteOnShowContractCommand()
        {
            // IsBusy guards each command against re-entry while another command or the
            // initialisation is running.
            if (IsBusy)
                return;
            try
            {
                IsBusy = true;

                // Previsualisation makes DownloadAndDisplayContractFile use
                // Item.ProjectContractId.
                await DownloadAndDisplayContractFile(Commons.Enums.DocumentTypeEnum.Previsualisation);
            }
            catch (Exception ex)
            {
                LoggerService.Error(ex: ex);
            }
            finally
            {
                IsBusy = false;
            }
        }

        public DelegateCommand OnShowCGUCommand { get; private set; }
        private async Task ExecuteOnShowCGUCommand()
        {
            if (IsBusy)
                return;
            try
            {
                IsBusy = true;

                // CGV selects Item.CguDocumentId in DownloadAndDisplayContractFile.
                await DownloadAndDisplayContractFile(Commons.Enums.DocumentTypeEnum.CGV);
            }
            catch (Exception ex)
            {
                LoggerService.Error(ex: ex);
            }
            finally
            {
                IsBusy = false;
            }
        }

        public DelegateCommand OnCancelCommand { get; private set; }
        private async Task ExecuteOnCancelCommand()
        {
            if (IsBusy)
                return;
            try
            {
                IsBusy = true;

                var result = await AlertDialogService.ConfirmAsync("Annuler", string.Empty, "Êtes-vous sûr de vouloir annuler ?", "Non", "Oui");
                // Navigation happens only when the dialog returns true; otherwise the user stays
                // on the summary.
                if (result)
                {
                    // GoBackAsync pops one page, whereas "../../" navigates back two levels.
                    if (_isRemoveObjectifAction)
                        await NavigationService.GoBackAsync();
                    else
                        await NavigationService.NavigateAsync("../../");
                }
            }
            catch (Exception ex)
            {
                LoggerService.Error(ex: ex);
            }
            finally
            {
                IsBusy = false;
            }
        }

        public DelegateCommand OnValidateCommand { get; private set; }
        private async Task ExecuteOnValidateCommand()
        {
            if (IsBusy)
                return;
            try
            {
                IsBusy = true;

                //check if global mandatory checkbox are checked
                if (!await IsCompleted())
                    return;

                bool isAuthenticated = false;
                var dialogResult = await AlertDialogService.AuthenticationBottomSheet();
                // A null result from the bottom sheet ends validation with no request and no
                // navigation.
                if (dialogResult != null)
                {
                    // Item1 selects the authentication method and Item2 carries the typed
                    // password. The forgot-password path leaves isAuthenticated false, so after
                    // the recovery request the page stays open.
                    switch (dialogResult.Item1)
                    {
                        case AuthenticationBottomSheetResult.Password:
                            isAuthenticated = await CheckCredentials(dialogResult.Item2);
                            break;
                        case AuthenticationBottomSheetResult.Fingerprint:
                            isAuthenticated = await CheckFingerprint();
                            break;
                        case AuthenticationBottomSheetResult.ForgotPassword:
                            await ForgotPassword();
                            break;
                    }

                    if (isAuthenticated)
                    {
                        // Deferral availability is read here from the offer, because the choice
                        // made after the send depends on it.
                        var isDefferedAvailable = _offer.Details.IsDefferedAvailable;
                        long? companyIdToSend = _companyId;
                        // Example: with _companyId 42 and the remove-objective flag set, the
                        // request and any stack entity receive null instead of 42.
                        if (_isRemoveObjectifAction)
                            companyIdToSend = null;

                        var result = await _requestService.SendOfferConfirmation(_offer, companyIdToSend, _actionId, Checkboxes, _objectifId);
                        // When CheckForApiResult returns false and the offer allows deferral, a
                        // stack entity is built carrying Item's success and fail notification
                        // texts. The entity is stored only if the request service returns one.
                        if (await CheckForApiResult(result) == false)
                        {
                            if (isDefferedAvailable)
                            {
                                //if the offer is differed
                                //insert in task stack table
                                var item = _requestService.GetOfferStackEntity(_offer, companyIdToSend, _actionId, Checkboxes, Item.NotiticationSuccess, Item.NotificationFail, _objectifId);
                                if (item != null)
                                    await _dataTransferStackService.AddDataTransferStackItemEntity(item);
                            }
                        }
                        else
                        {
                            // One leading and one trailing double quote are stripped from the
                            // returned text before it is shown. Example: "\"abc\"" becomes abc.
                            var message = result?.Result;
                            if (message.StartsWith("\""))
                                message = message.Remove(0, 1);
                            if (message.EndsWith("\""))
                                message = message.Remove(message.Length - 1, 1);

                            await AlertDialogService.AlertError(string.Empty, message);
                        }

                        // Runs after either branch, so the page is left whatever the send result.
                        // With the remove-objective flag it goes back "../../" from an offer, else
                        // "../"; without it, "../../../" or "../../".
                        if (_isRemoveObjectifAction) 
                            await NavigationService.NavigateAsync(_isFromOffer ? "../../" : "../");
                        else
                            await NavigationService.NavigateAsync(_isFromOffer ? "../../../" : "../../");
                    }
                }
            }
            catch (Exception ex)
            {
                LoggerService.Error(ex: ex);
            }
            finally
            {
                IsBusy = false;
            }
        }

        private async Task<bool> IsCompleted()
        {
            // A null or empty checkbox list counts as complete.
            if(Checkboxes?.Any(x => x.Checkbox.IsRequired && !x.IsChecked) == true)
            {
                // ToList forces the lazy Select to run. Every flag is first reset, then set only
                // on required boxes still unticked, so a box that has since been ticked loses its
                // earlier mark.
                Checkboxes.Select(x => 
                {
                    x.IsMissing = false;
                    if (x.Checkbox.IsRequired && !x.IsChecked)
                        x.IsMissing = true;
                    return x;
                }).ToList();
                await AlertDialogService.AlertError("Erreur", "Veuillez compléter l’ensemble des champs obligatoires.");
                return false;
            }
            return true;
        }

        private async Task ForgotPassword()
        {
            //user forgot his password
            //ask for email and send recovery request
            var emailResult = await AlertDialogService.RecoverLoginAsync();
            // An empty or cancelled recovery dialog sends nothing.
            if (string.IsNullOrEmpty(emailResult?.Mail))
                return;

            // Both outcomes of the recovery request are reported through AlertError, with a
            // message that depends on the boolean result.
            var result = await _requestService.ReinitializeLogin(emailResult);
            if (!result)
                await AlertDialogService.AlertError("Erreur", "La demande de récupération n’a pas pu aboutir.");
            else
                await AlertDialogService.AlertError("Erreur", "La demande de récupération a bien été transmise, un mail de récupération va vous être envoyé.");

            return;
        }
        private async Task<bool> CheckFingerprint()
        {
            // IsAvailableAsync(false) asks for fingerprint support without the device-credential
            // fallback. When it is unavailable, false is returned with no prompt or alert, and
            // validation ends silently.
            if (await Plugin.Fingerprint.CrossFingerprint.Current.IsAvailableAsync(false) == false)
            {
                return false;
            }

            // Only result.Authenticated counts; a cancelled or failed scan returns false.
            var result = await Plugin.Fingerprint.CrossFingerprint.Current.AuthenticateAsync(new Plugin.Fingerprint.Abstractions.AuthenticationRequestConfiguration("Authentification", "Identifiez-vous."));
            if(result.Authenticated)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        private async Task<bool> CheckCredentials(string password)
        {
            //get encrypted user password
            var encryptedPassword = await DatabaseService.GetUserEncryptedPassword();
            // The typed password is compared as a plain string with the decrypted stored password;
            // only a mismatch shows an alert.
            if( password == await _encryptionHelper.GetDecryptPassword(encryptedPassword))
            {
                //correct password
                return true;
            }
            else
            {
                //wrong password
                await AlertDialogService.AlertError("Erreur", "Le mot de passe est incorrect.");
                return false;
            }
        }

        private async Task DownloadAndDisplayContractFile(DocumentTypeEnum documentType)
        {
            try
            {
                // The document id comes from Item by type. If Item or the chosen id is null, the
                // resulting exception is caught below and the same alert is shown.
                var file = await _requestService.DownloadFile(documentType == DocumentTypeEnum.Previsualisation ? Item.ProjectContractId.Value : Item.CguDocumentId.Value, documentType);
                // Only an ApiResult of Success opens the file; any other result, or a null
                // response, shows the alert.
                if (file?.ApiResult == Commons.Enums.ApiResult.Success)
                {
                    // The downloaded file is opened through the platform launcher using the path
                    // in file.Result.FileName.
                    await Xamarin.Essentials.Launcher.OpenAsync(new Xamarin.Essentials.OpenFileRequest()
                    {
                        File = new Xamarin.Essentials.ReadOnlyFile(file.Result.FileName)
                    });
                }
                else
                {
                    await AlertDialogService.AlertError("Erreur", "Le document ne peut pas être affiché actuellement.");
                }
            }
            catch (Exception ex)
            {
                LoggerService.Error(ex: ex);
                await AlertDialogService.AlertError("Erreur", "Le document ne peut pas être affiché actuellement.");
            }
        }
    }
}
