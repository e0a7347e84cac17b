/*
 * Handles a scanned QR code whose text must be JSON carrying a server URL and an environment. A
 * valid code leads to a confirmation that switches the stored environment and deletes all local
 * data. Handling runs on the main thread, where IsQrCodeValide checks the text and SetEnvironment
 * parses it again and applies it. Whether the code is rejected, the change is declined or it is
 * applied, the app then navigates to a new stack rooted at AuthenticationPage.
 */
using System;
using System.Threading.Tasks;
using Calnorex.Dorvenia.Helpers.Interfaces;
using Calnorex.Dorvenia.Model;
using Calnorex.Dorvenia.Services.Interfaces;
using Calnorex.Dorvenia.ViewModels.Base;
using Calnorex.Dorvenia.Model.DTOs.Down;
using Newtonsoft.Json;
using PageUpX.Core.Log;
using Prism.Commands;
using Prism.Navigation;
using ReactiveUI;
using Xamarin.Forms;

namespace Calnorex.Dorvenia.ViewModels
{
    public class QrcodePageViewModel : ViewModelBase
    {

        #region Fields
        bool _isAnalysing;
        bool _isScanning;
        #endregion

        #region Constructors
        public QrcodePageViewModel(INavigationService navigationService,
                                 IAlertDialogService alertDialogService,
                                 IDatabaseService databaseService,
                                 IPuxLogger puxLogger,
                                 IPreferencesHelper preferencesHelper) :
            base(navigationService,
                 alertDialogService,
                 databaseService,
                 puxLogger,
                 preferencesHelper) {

            Title                       = "QR CODE";
            ScanResultCommand           = new DelegateCommand<object>(async param => await ExecuteScanResultCommand(param));
            // The page starts with scanning and analysis switched on.
            IsAnalysing = IsScanning    = true;
        }
        #endregion

        #region Properties
        public bool IsAnalysing {
            get => _isAnalysing;
            set { this.RaiseAndSetIfChanged(ref _isAnalysing, value); }
        }

        public bool IsScanning {
            get => _isScanning;
            set { this.RaiseAndSetIfChanged(ref _isScanning, value); }
        }
        #endregion


        #region Commands
        public DelegateCommand<object> ScanResultCommand { get; }
        private async Task ExecuteScanResultCommand(object param) {
            try {
                if (!IsBusy) {
                    // Both flags are turned off before the code is handled, and this class never
                    // sets them back to true.
                    IsAnalysing = IsScanning = false;
                    IsBusy                   = true;
                    LoggerService.Info($"QR CODE SCANNED : {param} ");

                    // BeginInvokeOnMainThread queues the lambda and returns at once; the dialogs
                    // and navigation then run on the main thread.
                    Xamarin.Essentials.MainThread.BeginInvokeOnMainThread(
                        async () => {
                            // A null parameter gives a null string, which the check reports as a
                            // read error.
                            var qrCode = param?.ToString();
                            if(await IsQrCodeValide(qrCode)) await SetEnvironment(qrCode);
                            else  await NavigationService.NavigateAsync($"/{nameof(NavigationPage)}/AuthenticationPage"); 
                            
                        }
                        );
                }
            } catch(Exception ex) {
                LoggerService.Error(ex: ex);
            } finally {
                IsBusy              = false;
            }
        }

        /// <summary>
        /// Shows an alert and returns false for empty text, for JSON lacking ServerUrl or
        /// Environment, and for text that is not valid JSON. For example, the text null
        /// deserializes to a null dto, which the null-conditional checks treat as missing fields.
        /// </summary>
        private async Task<bool> IsQrCodeValide(string qrCode) {
            try {
                if (string.IsNullOrEmpty(qrCode)) {
                    await AlertDialogService.AlertError("Environnement", "Une erreur s'est produite lors de la lecture du QR code", true);
                    return false;
                }

                var dto = JsonConvert.DeserializeObject<QrCodeDownDto>(qrCode);
                if (string.IsNullOrEmpty(dto?.ServerUrl) || string.IsNullOrEmpty(dto?.Environment)) {
                    await AlertDialogService.AlertError("Environnement", "Le format du QR code n'est pas valide", true);
                    return false;
                }
            }
            catch (JsonException) {
                await AlertDialogService.AlertError("Environnement", "Le format du QR code n'est pas valide", true);
                return false;
            }

            return true;
        }

        private async Task SetEnvironment(string param) {
            // The text has already passed IsQrCodeValide, so dto and both of its fields are set
            // here.
            var dto = JsonConvert.DeserializeObject<QrCodeDownDto>(param);
            
            // The message names the current and new environments before any data is deleted.
            var confirm = await AlertDialogService.ConfirmAsync("Environnement", "Suppression des données", $"Le changement d'environnement entraîne la suppression de toutes les données, êtes-vous sûr de vouloir changer d'environnement ({PreferencesHelper.Environment} vers {dto.Environment}) ?", "Annuler", "Valider");
            if (confirm) {
                IsBusy = true;
                // The sync flag and the new environment and server are stored before CleanAll
                // empties the database.
                PreferencesHelper.Sync = true;

                PreferencesHelper.SetEnvironment(dto.Environment, dto.ServerUrl);
                LoggerService.Info($"Environnement : {dto.Environment} - Serveur URL  : {dto.ServerUrl} ");
                await DatabaseService.CleanAll();

                await AlertDialogService.AlertError("Environnement", $"L'environnement de {dto.Environment} a bien été mis à jour", true);
                await NavigationService.NavigateAsync($"/{nameof(NavigationPage)}/AuthenticationPage");
            }
            else {
                await NavigationService.NavigateAsync($"/{nameof(NavigationPage)}/AuthenticationPage");
            }
        }

        #endregion
    }
}
