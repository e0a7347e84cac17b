/*
 * Runs as the startup screen: it chooses which synchronisation to run, then navigates to the
 * tabbed root. The constructor applies the base theme, hides the status bar and subscribes to two
 * MessagingCenter channels that other code uses to push a busy message and a progress value.
 * OnNavigatedToAsync loads the user and logs device, app and user details. It then runs a full
 * sync when the Sync preference is set; otherwise it runs the optional steps chosen by navigation
 * flags. Next it replays the data-transfer stack and navigates. The AgriContracts flag instead
 * goes straight to the contract page and returns early.
 */
using Calnorex.Dorvenia.Services.Interfaces;
using Calnorex.Dorvenia.Themes;
using Prism.Commands;
using Prism.Navigation;
using ReactiveUI;
using System;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Calnorex.Dorvenia.ViewModels
{
    public class LoadingPageViewModel : ViewModelBase
    {
        private readonly IDataTransferStackService _dataTransferStackService;
        protected readonly IRequestService _requestService;
        protected readonly ISyncService _syncService;
        private readonly INotificationService _notificationService;
        private float _progress;
        private bool _isProgressVisible;

        public LoadingPageViewModel(INavigationService navigationService,
            IAlertDialogService alertDialogService,
            IDatabaseService databaseService,
            PageUpX.Core.Log.IPuxLogger puxLogger,
            IRequestService requestService,
            IDataTransferStackService dataTransferStackService,
            ISyncService syncService,
            IStatusBarStyleManager statusBarStyleManager,
            INotificationService notificationService,
            Helpers.Interfaces.IPreferencesHelper preferencesHelper)
            : base(navigationService, alertDialogService, databaseService, puxLogger, preferencesHelper)
        {
            // Theme and status-bar errors are swallowed so the view model is still constructed.
            try
            {
                ThemeManager.ApplyBaseTheme();

                statusBarStyleManager.Hide();
            }
            catch (Exception)
            {
            }
            _dataTransferStackService = dataTransferStackService;
            _requestService = requestService;
            _syncService = syncService;
            _notificationService = notificationService;

            // The subscriber is the interned literal "Set", so this removes any handler a previous
            // instance registered under the same name. Only the newest instance then receives
            // updates.
            MessagingCenter.Unsubscribe<string, string>("BusyMessage", "Set");
            MessagingCenter.Subscribe<string, string>("BusyMessage", "Set", (sender, message) =>
            {
                // Only sends whose sender argument is the string "BusyMessage" update the text.
                if (sender == "BusyMessage")
                    IsBusyMessage = message;
            });

            MessagingCenter.Unsubscribe<string, float>("Progress", "Set");
            MessagingCenter.Subscribe<string, float>("Progress", "Set", (sender, progress) =>
            {
                if (sender == "Progress")
                    Progress = progress;
            });
        }

        protected override async Task OnNavigatedToAsync(INavigationParameters parameters)
        {
            try
            {
                IsBusy = true;

                CurrentUser = await DatabaseService.GetUser();

                LoggerService.Info("********************************************************************************");
                LoggerService.Info($"{DeviceInfo.Idiom} {DeviceInfo.Platform} {DeviceInfo.VersionString} : {DeviceInfo.Manufacturer} {DeviceInfo.Model}");
                LoggerService.Info($"{AppInfo.PackageName} - Version {AppInfo.VersionString} ({AppInfo.BuildString})");
                LoggerService.Info($"{CurrentUser?.Username} - {PreferencesHelper.UserId} - {PreferencesHelper.InstallationDeviceId}");
                LoggerService.Info($"FCM : {PreferencesHelper.FcmToken}");
                LoggerService.Info($"Internet : {Connectivity.NetworkAccess}");
                LoggerService.Info("********************************************************************************");

                // When the Sync preference is set, the CheckForUpdates, syncAgri and AgriContracts
                // flags are not read at all.
                if (PreferencesHelper.Sync)
                {
                    // synchro
                    await _syncService.FullSync();
                }
                else
                {
                    var checkForUpdates = parameters.GetValue<bool>("CheckForUpdates");
                    if (checkForUpdates)
                    {
                        // The connectivity result replaces the flag, so without a connection the
                        // notification sync and the partial sync are both skipped.
                        checkForUpdates = await CheckInternetConnexion(true);
                    }

                    if (checkForUpdates)
                    {
                        await _notificationService.TryToSync();

                        // synchronisation partielle
                        await _syncService.SyncIfNeeded();
                    }

                    // The flags are tested in order: syncAgri, then backToTC, then AgriContracts.
                    // Only the first true one takes effect.
                    if (parameters.GetValue<bool>("syncAgri"))
                    {
                        if (await CheckInternetConnexion(true))
                            await _syncService.SyncAgri();
                    }
                    else if (parameters.GetValue<bool>("backToTC"))
                    {
                        await Task.Delay(TimeSpan.FromSeconds(1));
                    }
                    else if (parameters.GetValue<bool>("AgriContracts"))
                    {
                        if (await CheckInternetConnexion(true))
                            await _syncService.SyncAgri();

                        // The contract id is passed unchanged to AgriContractPage.
                        var contractId = parameters.GetValue<string>("ContractId");

                        var nav = new NavigationParameters
                        {
                            { "ContractId", contractId }
                        };

                        var tabbed = await GetTab("MyData");

                        // AgriContractPage is appended to the tab path that GetTab returns for
                        // "MyData".
                        await NavigationService.NavigateAsync(tabbed + "/AgriContractPage", nav);

                        // Returning here skips LaunchStackTransfer and the default navigation. The
                        // finally block still clears IsBusy.
                        return;
                    }
                }

                // Items left in the data-transfer stack by an earlier session are sent again.
                await _dataTransferStackService.LaunchStackTransfer();

                // backToTC is read again here, even after a full sync, and selects the
                // "FoldersPage" tab; otherwise GetTab receives an empty string.
                var tabs = await GetTab(parameters.GetValue<bool>("backToTC") ? "FoldersPage" : string.Empty);

                // The incoming parameters are forwarded unchanged to the tabbed page.
                await NavigationService.NavigateAsync(tabs, parameters);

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
        /// Any positive value shows the progress bar; zero or a negative value hides it. For
        /// example, 0.4 shows it and 0 hides it.
        /// </summary>
        public float Progress { get => _progress; set { this.RaiseAndSetIfChanged(ref _progress, value); IsProgressVisible = _progress > 0; } }
        public bool IsProgressVisible { get => _isProgressVisible; set => this.RaiseAndSetIfChanged(ref _isProgressVisible, value); }
    }
}
