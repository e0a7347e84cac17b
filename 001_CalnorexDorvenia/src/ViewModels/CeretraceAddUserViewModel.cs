/*
 * Presents a server-defined form for adding a user, checks its required fields, asks the current
 * user to authenticate again and then submits the form. InitializeAsync fetches the form
 * definition, records whether deferred sending is allowed, and fills FormItems ordered by
 * Position. The validate command runs its steps in a fixed order: required-field check,
 * authentication sheet, submission, then either queueing for later or showing the server message,
 * and navigating back on success. IsBusy is shared by initialization and both commands, so a
 * command invoked while another operation is running returns at once.
 */
using Calnorex.Dorvenia.Commons.Enums;
using Calnorex.Dorvenia.Helpers.Interfaces;
using Calnorex.Dorvenia.Model.BusinessModel;
using Calnorex.Dorvenia.Model.Entities;
using Calnorex.Dorvenia.Model.EntityWrappers;
using Calnorex.Dorvenia.Services.Interfaces;
using Calnorex.Dorvenia.ViewModels.Base;
using Calnorex.Dorvenia.Views.CustomViews.FormViews;
using Newtonsoft.Json.Linq;
using Plugin.Fingerprint;
using Plugin.Fingerprint.Abstractions;
using PageUpX.Core.Log;
using Prism.Commands;
using Prism.Navigation;
using ReactiveUI;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Calnorex.Dorvenia.ViewModels
{
    public class CeretraceAddUserViewModel : ViewModelFormBase
    {
        private readonly IDataTransferStackService _dataTransferStackService;
        private readonly IEncryptionHelper _encryptionHelper;

        /// <summary>
        /// Set only from the fetched form definition. When true, a submission for which
        /// CheckForApiResult returns false is queued in the data transfer stack.
        /// </summary>
        private bool _isDefferedAvailable;
        private string _notificationSuccess;
        private string _notificationFail;

        private OfferDetailsWrapper _item;
        public OfferDetailsWrapper Item
        {
            get { return _item; }
            set { this.RaiseAndSetIfChanged(ref _item, value); }
        }

        private ObservableCollection<string> _items;
        public ObservableCollection<string> Items
        {
            get { return _items; }
            set { this.RaiseAndSetIfChanged(ref _items, value); }
        }

        private ObservableCollection<FormViewWrapper> _formItems;
        public ObservableCollection<FormViewWrapper> FormItems
        {
            get { return _formItems; }
            set
            {
                this.RaiseAndSetIfChanged(ref _formItems, value);
            }
        }

        public DelegateCommand OnCancelCommand { get; private set; }
        public DelegateCommand OnValidateCommand { get; private set; }

        #region -- Constructor --
        public CeretraceAddUserViewModel(INavigationService navigationService
                                             , IAlertDialogService alertDialogService
                                             , IDatabaseService databaseService
                                             , IPuxLogger puxLogger
                                             , IRequestService requestService
                                             , ISyncService syncService
                                             , IPreferencesHelper preferencesHelper
                                             , IDataTransferStackService dataTransferStackService
                                             , IEncryptionHelper encryptionHelper)
             : base(navigationService, alertDialogService, databaseService, puxLogger, requestService, syncService, preferencesHelper)
        {
            _dataTransferStackService = dataTransferStackService;
            _encryptionHelper = encryptionHelper;

            // The command does not await the async lambdas, so each Execute method catches and
            // logs its own exceptions rather than letting them escape.
            OnCancelCommand = new DelegateCommand(async () => await ExecuteOnCancelCommand());
            OnValidateCommand = new DelegateCommand(async () => await ExecuteOnValidateCommand());
        }

        protected override async Task InitializeAsync(INavigationParameters parameters)
        {
            try
            {
                // IsBusy stays set for the whole load, so Cancel or Validate invoked during
                // loading returns immediately. If the load throws, the error is only logged and
                // FormItems may stay null, which IsDynamicFormCompleted reports as complete.
                IsBusy = true;

                await base.InitializeAsync(parameters);

                Title = "Ajouter un utilisateur cérétrace";

                await InitializeForm();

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
        #endregion

        #region -- Private helpers --
       
        /// <summary>
        /// Navigates back unless another operation holds IsBusy, in which case the call does
        /// nothing.
        /// </summary>
        private async Task ExecuteOnCancelCommand()
        {
            if (IsBusy) return;

            try
            {
                // The finally block resets IsBusy only when this call got past the busy check.
                if (!IsBusy)
                {
                    IsBusy = true;

                    await NavigationService.GoBackAsync();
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

        private async Task ExecuteOnValidateCommand()
        {
            if (IsBusy) return;

            try
            {
                // IsBusy guards against double taps. The finally block clears it only when this
                // call set it.
                if (!IsBusy)
                {
                    IsBusy = true;
                    // Validation runs before the authentication sheet, so the user is never asked
                    // to authenticate for an incomplete form. IsCompleted already shows the error
                    // message.
                    if (await IsCompleted())
                    {
                        bool isAuthenticated = false;

                        // A null result ends the command without sending anything.
                        var dialogResult = await AlertDialogService.AuthenticationBottomSheet();

                        if (dialogResult != null)
                        {
                            switch (dialogResult.Item1)
                            {
                                case AuthenticationBottomSheetResult.Password:
                                    isAuthenticated = await CheckCredentials(dialogResult.Item2);
                                    break;
                                case AuthenticationBottomSheetResult.Fingerprint:
                                    isAuthenticated = await CheckFingerprint();
                                    break;
                                // The forgot-password path never authenticates, so isAuthenticated
                                // stays false and the form is not sent. Any other result value has
                                // the same effect.
                                case AuthenticationBottomSheetResult.ForgotPassword:
                                    await ForgotPassword();
                                    break;
                            }

                            if (isAuthenticated)
                            {
                                // Reached only after a successful password or fingerprint check.
                                var result = await _requestService.SendCeretraceUserForm(FormItems);
                                
                                // When CheckForApiResult returns false, the form is rebuilt as a
                                // stack entity and stored for a later transfer. This happens only
                                // if the form definition allowed deferred sending and the service
                                // returned an entity.
                                if (!await CheckForApiResult(result))
                                {
                                    if (_isDefferedAvailable)
                                    {
                                        var item = _requestService.GetCeretraceUserStackEntity(FormItems, _notificationSuccess, _notificationFail);
                                        if (item != null)
                                            await _dataTransferStackService.AddDataTransferStackItemEntity(item);
                                    }
                                }
                                else
                                {
                                    // result?.Result may be null here, so an empty message is
                                    // used instead.
                                    var message = result?.Result ?? string.Empty;

                                    // One leading and one trailing double quote are removed, so a
                                    // body of "abc" including its quotes is shown as abc. Quotes
                                    // inside the text are kept.
                                    if (message.StartsWith("\""))
                                        message = message.Remove(0, 1);

                                    if (message.EndsWith("\""))
                                        message = message.Remove(message.Length - 1, 1);

                                    await AlertDialogService.AlertError(string.Empty, message, true);
                                }

                                // Navigation back happens only on Success, whichever branch ran
                                // above. On any other result the page stays open with the entered
                                // values.
                                if (result.ApiResult == ApiResult.Success)
                                    await NavigationService.GoBackAsync();
                            }
                        }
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

        #endregion

        #region Validation

        /// <summary>
        /// Returns the completion state and, when the form is incomplete, shows one generic error.
        /// Which fields failed is shown through each item's IsMissing flag.
        /// </summary>
        private async Task<bool> IsCompleted()
        {
            var isCompleted = IsDynamicFormCompleted();
            if (!isCompleted)
                await AlertDialogService.AlertError("Erreur", "Veuillez compléter l’ensemble des champs obligatoires.", true);
            return isCompleted;
        }

        private bool IsDynamicFormCompleted()
        {
            var result = true;

            if (FormItems?.Any(x => x.IsRequired) == true)
            {
                // Each required item first has IsMissing cleared, then set again according to its
                // view type. This way a flag from an earlier attempt goes away once the field is
                // filled.
                var requiredItems = FormItems.Where(x => x.IsRequired).Select(x =>
                {
                    x.IsMissing = false;

                    switch (x.CustomView)
                    {
                        case PickerView pickerView:
                            // A picker is missing only when it has at least one option and none is
                            // selected. A picker with a null or empty option list passes. For
                            // options A and B with neither selected, it is missing.
                            if(x.Items?.Any() == true && x.Items.All(item => !item.IsSelected))
                                x.IsMissing = true;
                            break;
                        case DatePickerView newPickerView:
                            if (!x.Date.HasValue) x.IsMissing = true;
                            break;
                        case EntryFreeUserCeretraceView entryUserIdView:
                        case EntryNumericView entryView:
                            // Whitespace-only text is not empty and passes.
                            if (string.IsNullOrEmpty(x.EntryValue))
                                x.IsMissing = true;
                            break;
                        // Required items with any other view type are never marked missing.
                        default:
                            break;
                    }

                    return x;
                });

                // Select is lazy, so ToList is what actually runs the projection and updates the
                // flags. Without it, the check below would read stale IsMissing values.
                if (requiredItems != null)
                    requiredItems.ToList();

                // Scans every item for IsMissing, not only the required ones.
                if (FormItems.Any(x => x.IsMissing))
                {
                    result = false;
                }
            }

            return result;
        }

        #endregion

        /// <summary>
        /// If the result is absent or the form has no elements, FormItems becomes an empty
        /// collection and _isDefferedAvailable is left unchanged.
        /// </summary>
        private async Task InitializeForm()
        {
            var form = await _requestService.GetCeretraceUserForm();

            if (form?.Result?.FormElements?.Any() is true)
            {
                _isDefferedAvailable = form.Result.IsDefferedAvailable;
                var formItems = await DatabaseService.GetCeretraceUserWrapper(form.Result);

                FormItems = new ObservableCollection<FormViewWrapper>(formItems.OrderBy(x => x.Position));
            }
            else
            {
                FormItems = new ObservableCollection<FormViewWrapper>();
            }
        }

        private async Task ForgotPassword()
        {
            // An empty or missing mail address ends the request silently.
            var emailResult = await AlertDialogService.RecoverLoginAsync();
            if (string.IsNullOrEmpty(emailResult?.Mail)) return;

            if(!await _requestService.ReinitializeLogin(emailResult))
                await AlertDialogService.AlertError("Erreur", "La demande de récupération n’a pas pu aboutir.", true);
            else
                await AlertDialogService.AlertError("Erreur", "La demande de récupération a bien été transmise, un mail de récupération va vous être envoyé.", true);
        }

        /// <summary>
        /// Returns false without prompting when fingerprint authentication is not available. The
        /// caller then treats the user as not authenticated and does not fall back to a password.
        /// </summary>
        private async Task<bool> CheckFingerprint()
        {
            var isAvailable = await CrossFingerprint.Current.IsAvailableAsync();

            if (!isAvailable)
                return false;

            var result = await CrossFingerprint.Current.AuthenticateAsync(new AuthenticationRequestConfiguration("Authentification", "Identifiez-vous."));

            if (result.Authenticated)
                return true;

            return false;
        }

        private async Task<bool> CheckCredentials(string password)
        {
            // The stored password is decrypted and compared with the entered one by exact,
            // case-sensitive string equality. A mismatch shows an error and returns false.
            var encryptedPassword = await DatabaseService.GetUserEncryptedPassword();

            if (password == await _encryptionHelper.GetDecryptPassword(encryptedPassword))
                return true;

            await AlertDialogService.AlertError("Erreur", "Le mot de passe est incorrect.", true);
            return false;
        }
    }
}
