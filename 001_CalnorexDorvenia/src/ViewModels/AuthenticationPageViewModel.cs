/*
 * Drives the login screen. On navigation it applies the base theme, shows the app version and a
 * label for any non-production environment, and checks connectivity. On initialization it reloads
 * a stored user, prefills the login (and for some users the decrypted saved password), then offers
 * biometric sign-in. The login command runs CanSync, which validates input, calls the login API,
 * saves the user with an encrypted password, checks for an app update and fetches role and
 * permissions, and only then navigates to the loading page. Two hidden tap counters open a QR code
 * scanner or mail the day's log file.
 */
using Calnorex.Dorvenia.Commons.Enums;
using Calnorex.Dorvenia.Helpers.Interfaces;
using Calnorex.Dorvenia.Model.BusinessModel;
using Calnorex.Dorvenia.Model.DTOs.Down;
using Calnorex.Dorvenia.Services.Interfaces;
using Calnorex.Dorvenia.Themes;
using PageUpX.Core.Log;
using Plugin.Fingerprint;
using Plugin.Fingerprint.Abstractions;
using Prism.Commands;
using Prism.Navigation;
using ReactiveUI;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Calnorex.Dorvenia.ViewModels
{
    public class AuthenticationPageViewModel : ViewModelBase
    {
        // Hidden Developpement tool
        int _tapCount = 0;
        /// <summary>
        /// Counts taps on the version label for the hidden log-sending tool. Like _tapCount, it
        /// keeps its value between calls and is reset only when its threshold is reached.
        /// </summary>
        int _versionTapCount = 0;

        private readonly IStoreService _storeService;
        private readonly IEncryptionHelper _encryptionHelper;
        private readonly IRequestService _requestService;

        public AuthenticationPageViewModel(INavigationService navigationService,
                                           IAlertDialogService alertDialogService,
                                           IPuxLogger puxLogger,
                                           IStoreService storeService,
                                           IRequestService requestService,
                                           IDatabaseService databaseService,
                                           IEncryptionHelper encryptionHelper,
                                           IStatusBarStyleManager statusBarStyleManager,
                                           IPreferencesHelper preferencesHelper)
            : base(navigationService, alertDialogService, databaseService, puxLogger, preferencesHelper)
        {
            _storeService = storeService;
            _encryptionHelper = encryptionHelper;
            _requestService = requestService;

            // Each command wraps an async method in an async lambda. Every Execute method catches
            // and logs its own exceptions, so nothing escapes the fire-and-forget delegate.
            GoToQrCodeCommand = new DelegateCommand(async () => await ExecuteGoToQrCodeCommand());
            LoginCommand = new DelegateCommand(async () => await ExecuteLoginCommand());
            ForgotLoginCommand = new DelegateCommand(async () => await ExecuteForgotLoginCommand());
            SendLogsCommand = new DelegateCommand(async () => await ExecuteSendLogsCommand());

            statusBarStyleManager.Hide();
        }

        #region Lifecycle

        /// <summary>
        /// Runs on every navigation to this page, not just the first one, so the theme, version and
        /// environment label are refreshed each time.
        /// </summary>
        protected async override Task OnNavigatedToAsync(INavigationParameters parameters)
        {
            await base.OnNavigatedToAsync(parameters);

            // Set Default style
            ThemeManager.ApplyBaseTheme();

            // Falls back to an empty string so the bound label never receives null.
            Version = AppInfo.VersionString ?? "";
            SetEnvironment();

            // The boolean result is ignored here. The call only warns the user early through a
            // toast, and CanSync checks again before logging in.
            await CheckInternetConnexion(isToast: true);
        }

        /// <summary>
        /// Prefills the form only when a stored user with a non-blank username exists. Any
        /// exception is logged, and the page stays usable with empty fields.
        /// </summary>
        protected async override Task InitializeAsync(INavigationParameters parameters)
        {
            try
            {
                await base.InitializeAsync(parameters);

                CurrentUser = await DatabaseService.GetUser();
                if (!string.IsNullOrWhiteSpace(CurrentUser?.Username))
                {
                    Login = PreferencesHelper.UserLogin;
                    // The saved password is decrypted into the field only when IsUserTC is false.
                    // TryBiometricAuth can still fill it afterwards for any stored user.
                    if (!IsUserTC)
                    {
                        var encryptedPassword = await DatabaseService.GetUserEncryptedPassword();
                        if (!string.IsNullOrEmpty(encryptedPassword))
                            Password = await _encryptionHelper.GetDecryptPassword(encryptedPassword);
                    }
                    // A successful biometric check fires LoginCommand, so a returning user can be
                    // signed in without typing anything.
                    await TryBiometricAuth();
                }
            }
            catch (Exception e)
            {
                LoggerService.Error(ex: e);
            }
        }

        #endregion Lifecycle

        #region Bindable Properties

        /// <summary>
        /// All bindable properties use ReactiveUI's RaiseAndSetIfChanged, which stores the value
        /// and raises a change notification only when it differs from the current one.
        /// </summary>
        private string _version;
        public string Version
        {
            get { return _version; }
            set { this.RaiseAndSetIfChanged(ref _version, value); }
        }

        private string _environment;
        public string Environment
        {
            get { return _environment; }
            set { this.RaiseAndSetIfChanged(ref _environment, value); }
        }

        private string _login;
        public string Login
        {
            get { return _login; }
            set { this.RaiseAndSetIfChanged(ref _login, value); }
        }

        private string _password;
        public string Password
        {
            get { return _password; }
            set { this.RaiseAndSetIfChanged(ref _password, value); }
        }

        #endregion Bindable Properties

        #region Commands

        #region GoToQrCode command

        public DelegateCommand GoToQrCodeCommand { get; private set; }
        /// <summary>
        /// The counter grows on every tap, even while busy. For example, taps one to four do
        /// nothing, and the fifth asks for camera permission if needed, resets the counter and
        /// opens the QR code page.
        /// </summary>
        private async Task ExecuteGoToQrCodeCommand()
        {
            try
            {
                _tapCount++;
                if (!IsBusy)
                {
                    if (_tapCount >= 5)
                    {
                        var status = await Permissions.CheckStatusAsync<Permissions.Camera>();

                        if (status != PermissionStatus.Granted)
                        {
                            // The returned status is not checked again, so navigation goes ahead
                            // whether or not permission was granted.
                            status = await Permissions.RequestAsync<Permissions.Camera>();
                        }

                        _tapCount = 0;

                        OnNavigateCommand.Execute(NavigationPageEnum.QrCode);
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

        #endregion GoToQrCode command

        #region Login command

        public DelegateCommand LoginCommand { get; private set; }
        /// <summary>
        /// Sets IsBusy first so repeated taps during the whole sync are ignored. The finally block
        /// releases it whether CanSync fails, navigation succeeds or an exception is logged.
        /// </summary>
        private async Task ExecuteLoginCommand()
        {
            try
            {
                if (!IsBusy)
                {
                    IsBusy = true;

                    await Task.Delay(250);

                    if (await CanSync())
                    {
                        // The login is saved to preferences only after every CanSync step has
                        // passed, so a failed attempt never overwrites the remembered login.
                        PreferencesHelper.UserLogin = Login;
                        // The absolute path replaces the navigation stack with the loading page,
                        // passing a flag that asks it to check for updates.
                        await NavigationService.NavigateAsync("/LoadingPage", new NavigationParameters
                        {
                        {"CheckForUpdates", true}
                        });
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

        #endregion Login command

        #region Forgot login command

        public DelegateCommand ForgotLoginCommand { get; private set; }
        /// <summary>
        /// The recovery dialog is awaited before IsBusy is set. A null result means the user
        /// cancelled, and then no message is shown.
        /// </summary>
        private async Task ExecuteForgotLoginCommand()
        {
            try
            {
                if (!IsBusy)
                {
                    var param = await AlertDialogService.RecoverLoginAsync();

                    IsBusy = true;

                    if (param != null)
                    {
                        if (!await ReinitializeLogin(param))
                        {
                            // Both outcomes go through AlertError; only the title and text tell
                            // failure apart from success.
                            await AlertDialogService.AlertError("Information", "La demande de récupération n’a pas pu aboutir.", true);
                        }
                        else
                        {
                            await AlertDialogService.AlertError("Succès", "La demande de récupération a bien été transmise, un mail de récupération va vous être envoyé.", true);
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
        #endregion Forgot login command

        #region Send logs command
        public DelegateCommand SendLogsCommand { get; private set; }

        /// <summary>
        /// On the third tap it writes a banner with device, app and network details into the log,
        /// then looks for a file created today. If none exists, no mail is composed but the counter
        /// is still reset.
        /// </summary>
        private async Task ExecuteSendLogsCommand()
        {
            try
            {
                _versionTapCount++;
                if (!IsBusy)
                {
                    if (_versionTapCount >= 3)
                    {

                        LoggerService.Info("********************************************************************************");
                        LoggerService.Info($"{DeviceInfo.Idiom} {DeviceInfo.Platform} {DeviceInfo.VersionString} : {DeviceInfo.Manufacturer} {DeviceInfo.Model}");
                        LoggerService.Info(AppInfo.PackageName + " - Version " + AppInfo.VersionString + " (" + AppInfo.BuildString + ")");
                        LoggerService.Info($"Network : {Connectivity.NetworkAccess} ({string.Join(",", Connectivity.ConnectionProfiles)})");
                        LoggerService.Info("********************************************************************************");

                        // If the Logs directory does not exist, GetFiles throws. The catch then
                        // logs the error and the counter keeps its value, so the next tap tries
                        // again.
                        var directoryPath = Path.Combine(FileSystem.AppDataDirectory, "Logs");
                        var directory = new DirectoryInfo(directoryPath);
                        var files = directory.GetFiles();
                        // Compares calendar dates only. A file created at 00:05 today matches, but
                        // one created yesterday at 23:59 does not, even though it may hold today's
                        // entries.
                        if (files?.Any(x => x.CreationTime.Date == DateTime.Today.Date) ?? false)
                        {
                            //Create new message
                            var message = new EmailMessage
                            {
                                To = new List<string>() { "support@mobile-app.example" },
                                Subject = "Rapport d'erreur " + PreferencesHelper.UserLogin + " (" + AppInfo.PackageName + ")",
                            };
                            // Add attachment
                            var file = files.FirstOrDefault(x => x.CreationTime.Date == DateTime.Today.Date);
                            message.Attachments.Add(new EmailAttachment(file.FullName));
                            await Email.ComposeAsync(message);
                        }
                        _versionTapCount = 0;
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

        #endregion Send logs command

        #endregion Commands

        #region Authentication process

        /// <summary>
        /// Each check shows its own alert and returns false at the first failure. Returns true only
        /// when credentials, the update check and role loading all succeed.
        /// </summary>
        private async Task<bool> CanSync()
        {
            // Check Login / Password
            if (string.IsNullOrEmpty(Login) || string.IsNullOrEmpty(Password))
            {
                await AlertDialogService.AlertError("Erreur", "L'identifiant et le mot de passe sont obligatoires.", true);
                return false;
            }

            // Check connectivity
            if (!await CheckInternetConnexion(isToast: true)) { return false; }

            // Check Credentials
            var credentialsResult = await CheckForCredentials();
            // Unauthorized gets a specific message. Any other non-success value, including the
            // Exception produced by CheckForCredentials, gets the generic retry message.
            if (credentialsResult == ApiResult.Unauthorized)
            {
                await AlertDialogService.AlertError("Erreur", "Identifiant ou mot de passe invalide.", true);
                return false;
            }
            if (credentialsResult != ApiResult.Success)
            {
                await AlertDialogService.AlertError("Erreur", "Erreur lors de la connexion, merci de réessayer ultérieurement.", true);
                return false;
            }

            // Update Application if needed
            switch (await CheckForNewAppVersion())
            {
                // A mandatory update stops the login after opening the store, so the user cannot
                // go on with the current version.
                case AppMajStateEnum.Mandatory:
                    await AlertDialogService.AlertError("Mise à jour", "Une mise à jour de l’application est nécessaire. Vous devez l’installer pour continuer à pouvoir utiliser l’application. ", true).ConfigureAwait(true);
                    await _storeService.OpenStore();
                    return false;
                // An optional update lets the login continue whether the user accepts or declines.
                // Accepting only opens the store first.
                case AppMajStateEnum.Optional:
                    var choice = await AlertDialogService.ConfirmAsync(title: "Mise à jour", subTitle: string.Empty, message: "Une nouvelle version de l’application est disponible. Souhaitez-vous l’installer ?", noText: "Non", yesText: "Oui").ConfigureAwait(true);
                    if (choice)
                    {
                        await _storeService.OpenStore();
                    }
                    break;
                default:
                    break;
            }

            // GetRoleAndPermissions
            if (!await SetUserRoleAndPermissions())
            {
                await AlertDialogService.AlertError("Erreur", "Erreur lors de la récupération de vos droits.", true);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Trims trailing spaces from Login and writes the result back to the bound field before
        /// calling the API. A null response maps to Exception.
        /// </summary>
        private async Task<ApiResult> CheckForCredentials()
        {
            try
            {
                //======================== Set Login Api Call ========================
                Login = Login.TrimEnd();
                var result = await _requestService.Login(Login,
                                                         Password);
                // Only a successful result with a user payload saves the user and the newly
                // encrypted password. The return value of SetUser is not checked.
                if (result?.ApiResult == ApiResult.Success && result?.Result != null)
                {
                    var passwordCrypted = await _encryptionHelper.GetEncryptPassword(Password);
                    var res = await DatabaseService.SetUser(result.Result, passwordCrypted);
                    return ApiResult.Success;
                }
                else
                {
                    return result?.ApiResult ?? ApiResult.Exception;
                }
            }
            catch (Exception ex)
            {
                // Any thrown error is reported as Exception, so CanSync shows the generic
                // connection message.
                return ApiResult.Exception;
            }
        }

        private async Task<AppMajStateEnum> CheckForNewAppVersion()
        {
            // Sends the installed version string and the runtime platform name, and the server
            // decides whether an update is mandatory, optional or not needed.
            return await _requestService.GetAppMajState(AppInfo.VersionString, Device.RuntimePlatform);
        }

        /// <summary>
        /// Works only when an encrypted password is stored and the device reports biometrics as
        /// available; otherwise it returns silently. Login comes from the value set earlier in
        /// InitializeAsync.
        /// </summary>
        private async Task TryBiometricAuth()
        {
            //======================== Encrypt/Decrypt Password ========================
            var encryptedPassword = await DatabaseService.GetUserEncryptedPassword();
            if (!string.IsNullOrEmpty(encryptedPassword))
            {
                // Check available authentication
                if (!await CrossFingerprint.Current.IsAvailableAsync(false))
                {
                    return;
                }

                var result = await CrossFingerprint.Current.AuthenticateAsync(new AuthenticationRequestConfiguration("Authentification", "Identifiez-vous."));
                if (result.Authenticated)
                {
                    Password = await _encryptionHelper.GetDecryptPassword(encryptedPassword);
                    // Execute starts the command without awaiting it, so this method returns
                    // before the login finishes. CanSync then runs with the decrypted password.
                    LoginCommand.Execute();
                }
            }
        }

        private async Task<bool> ReinitializePassword(LoginRecoveryBusinessModel parameter)
        {
            return await _requestService.ReintializePassword(parameter);
        }

        /// <summary>
        /// True means the server accepted the login recovery request for the details entered in the
        /// dialog.
        /// </summary>
        private async Task<bool> ReinitializeLogin(LoginRecoveryBusinessModel parameter)
        {
            return await _requestService.ReinitializeLogin(parameter);
        }

        private async Task<bool> SetUserRoleAndPermissions()
        {
            // The pattern match requires a non-null DataResult of the expected type, and the call
            // must also report Success with a payload.
            if (await _requestService.GetUserRoleAndPermissions() is DataResult<RoleIdentificationDownDto> result &&
                result?.ApiResult == ApiResult.Success &&
                result?.Result != null)
            {
                bool isOk = await DatabaseService.SetUserRole(result.Result);
                // Permissions are stored only if the role was stored. Then CurrentUser is reloaded
                // so it reflects the newly saved role.
                if (isOk) isOk = await DatabaseService.SetUserPermissions(result.Result);
                if (isOk)
                {
                    CurrentUser = await DatabaseService.GetUser();
                    return true;
                }
            }
            return false;
        }

        #endregion Authentication process

        #region Helpers

        private void SetEnvironment()
        {
            // For example, "production" gives an empty label, "staging" gives "(staging)", and a
            // null value gives "()".
            Environment = PreferencesHelper.Environment == "production" ? string.Empty : "(" + PreferencesHelper.Environment + ")";
        }

        #endregion Helpers
    }
}
