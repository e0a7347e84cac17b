/*
 * Backs the settings screen: it shows the app version, with the environment appended outside
 * production, lists the files in the app's Logs folder for selection, and offers commands to email
 * the selected logs, share the FCM token and wipe local data. Each command checks IsBusy first and
 * sets it for its run, so a command started while another is running returns at once. Errors in
 * initialization and in the commands are caught and logged rather than shown to the user. The one
 * exception is SendLogs with no selection, which shows an alert.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using DynamicData;
using Calnorex.Dorvenia.Commons.Enums;
using Calnorex.Dorvenia.Helpers.Interfaces;
using Calnorex.Dorvenia.Model.CustomObjects;
using Calnorex.Dorvenia.Services.Interfaces;
using PageUpX.Core.Log;
using Prism.Commands;
using Prism.Navigation;
using ReactiveUI;
using Xamarin.Essentials;

namespace Calnorex.Dorvenia.ViewModels
{
    public class SettingsPageViewModel : ViewModelBase
    {
        private string _version;
        private bool _isLogVisible;
        private ObservableCollection<PickerListItem> _files;
        private bool _isDebugInfoVisible;
        private string _fcmToken;

        public SettingsPageViewModel(INavigationService navigationService,
            IAlertDialogService alertDialogService,
            IDatabaseService databaseService,
            IPuxLogger puxLogger,
            IPreferencesHelper preferencesHelper)
            : base(navigationService, alertDialogService, databaseService, puxLogger, preferencesHelper)
        {
            Title = "Paramètres";

            OnSelectItemCommand = new DelegateCommand<PickerListItem>(async (PickerListItem item) => await ExecuteOnSelectItemCommand(item));
            SendLogsCommand = new DelegateCommand(async () => await ExecuteSendLogsCommand());
            SendFcmTokenCommand = new DelegateCommand(async () => await ExecuteSendFcmTokenCommand());
            CleanCommand = new DelegateCommand(async () => await ExecuteCleanCommand());

            // For example, version 2.1.0 in environment "test" shows "2.1.0 (test)", while
            // production shows just "2.1.0".
            Version = AppInfo.VersionString + (PreferencesHelper.Environment == "production" ? string.Empty : $" ({PreferencesHelper.Environment})");
            FcmToken = preferencesHelper.FcmToken;
            // Debug details are shown in every environment other than production.
            IsDebugInfoVisible = PreferencesHelper.Environment != "production";
        }

        public override void OnAppearing()
        {
            base.OnAppearing();
        }

        protected override async Task InitializeAsync(INavigationParameters parameters)
        {
            try
            {
                IsBusy = true;
                await base.InitializeAsync(parameters);

                IsLogVisible = IsPermissionAllowed(PermissionCode.Logs);

                var directoryPath = Path.Combine(FileSystem.AppDataDirectory, "Logs");
                var directory = new DirectoryInfo(directoryPath);
                // GetFiles throws when the Logs folder does not exist; the catch below logs the
                // error and Files stays unset.
                var files = directory.GetFiles();
                if (files != null && files.Any())
                {
                    // Files are listed oldest first by creation time; when the folder is empty,
                    // Files keeps its previous value, which is null on first load.
                    Files = new ObservableCollection<PickerListItem>(files.OrderBy(x => x.CreationTime).Select(x => new PickerListItem(files.IndexOf(x), x)));
                }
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

        public string Version
        {
            get => _version;
            set => this.RaiseAndSetIfChanged(ref _version, value);
        }

        public bool IsLogVisible
        {
            get => _isLogVisible;
            set => this.RaiseAndSetIfChanged(ref _isLogVisible, value);
        }

        public ObservableCollection<PickerListItem> Files
        {
            get => _files;
            set => this.RaiseAndSetIfChanged(ref _files, value);
        }

        public bool IsDebugInfoVisible
        {
            get => _isDebugInfoVisible;
            set => this.RaiseAndSetIfChanged(ref _isDebugInfoVisible, value);
        }

        public string FcmToken
        {
            get => _fcmToken;
            set => this.RaiseAndSetIfChanged(ref _fcmToken, value);
        }

        public DelegateCommand<PickerListItem> OnSelectItemCommand { get; private set; }

        async Task ExecuteOnSelectItemCommand(PickerListItem item)
        {
            if (IsBusy) return;
            try
            {
                IsBusy = true;

                // Selection is stored on the item itself; SendLogs later reads IsSelected from the
                // same Files collection.
                item.IsSelected = !item.IsSelected;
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

        public DelegateCommand SendLogsCommand { get; private set; }

        async Task ExecuteSendLogsCommand()
        {
            if (IsBusy) return;
            try
            {
                IsBusy = true;

                // The == true comparison also covers a null Files, which falls through to the
                // alert below.
                if (Files?.Any(x => x.IsSelected) == true)
                {
                    var message = new EmailMessage
                    {
                        To = new List<string> { "support@helpdesk.example" },
                        Subject = "Rapport d'erreur " + PreferencesHelper.UserLogin + " (" + AppInfo.PackageName + ")"
                    };

                    // All is used only to visit each selected item; the lambda always returns
                    // true, so no item stops the iteration.
                    Files.Where(x => x.IsSelected).All(x =>
                    {
                        message.Attachments.Add(new EmailAttachment(x.SubTitle));
                        return true;
                    });

                    // The local database file, named in preferences and kept in app data, is also
                    // attached when it exists, even though the user did not pick it.
                    var dbFile = new FileInfo(Path.Combine(FileSystem.AppDataDirectory, PreferencesHelper.DatabaseName));
                    if (dbFile.Exists)
                        message.Attachments.Add(new EmailAttachment(dbFile.FullName));

                    // Throws FeatureNotSupportedException on devices without email support; that
                    // exception is logged in its own catch, with the same handling as any other
                    // error.
                    await Xamarin.Essentials.Email.ComposeAsync(message);
                }
                else
                {
                    await AlertDialogService.AlertError("Erreur", "Vous devez sélectionner au moins un fichier à envoyer.", true);
                }
            }
            catch (FeatureNotSupportedException ex)
            {
                LoggerService.Error(null, ex);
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

        public DelegateCommand CleanCommand { get; private set; }

        async Task ExecuteCleanCommand()
        {
            if (IsBusy) return;
            try
            {
                IsBusy = true;

                // Local data and the stored token are cleared, and the selected folder and company
                // reset, before navigating, so the authentication page starts with no session
                // state. If a step throws, the earlier steps stay done and no navigation happens.
                await DatabaseService.CleanAll();
                PreferencesHelper.DeleteToken();
                PreferencesHelper.SelectedFolderId = null;
                PreferencesHelper.SelectedCompanyId = null;
                PreferencesHelper.SelectedCompanyName = string.Empty;
                PreferencesHelper.UserCompanyIds = string.Empty;

                await AlertDialogService.Toast("Les données ont été supprimées avec succès");

                // An absolute URI in Prism replaces the navigation stack, so the user cannot go
                // back to screens that used the wiped data.
                await NavigationService.NavigateAsync("/NavigationPage/AuthenticationPage");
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

        public DelegateCommand SendFcmTokenCommand { get; private set; }

        async Task ExecuteSendFcmTokenCommand()
        {
            if (IsBusy) return;
            try
            {
                IsBusy = true;

                // Opens the platform share sheet with the token text read from preferences at
                // construction.
                var request = new ShareTextRequest
                {
                    Text = FcmToken,
                    Title = "FCM token"
                };

                await Share.RequestAsync(request);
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
    }
}
