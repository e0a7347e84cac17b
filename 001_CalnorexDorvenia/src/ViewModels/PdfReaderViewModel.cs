/*
 * Displays a PDF whose path and title arrive as navigation parameters, and shares that file
 * through the platform share sheet. OnNavigatedToAsync must set FilePath before ShareCommand is
 * useful, since the share request is built from FilePath and the page Title.
 */
using Calnorex.Dorvenia.Helpers.Interfaces;
using Calnorex.Dorvenia.Services.Interfaces;
using PageUpX.Core.Log;
using Prism.Commands;
using Prism.Navigation;
using System;
using System.Threading.Tasks;
using Xamarin.Essentials;
using ReactiveUI;

namespace Calnorex.Dorvenia.ViewModels
{
    public class PdfReaderViewModel :  ViewModelBase
    {
        private string _filePath;

        public PdfReaderViewModel(INavigationService navigationService, IAlertDialogService alertDialogService, IDatabaseService databaseService,
            IPuxLogger puxLogger, IPreferencesHelper preferencesHelper) : base(navigationService, alertDialogService, databaseService, puxLogger, preferencesHelper)
        {
            ShareCommand = new DelegateCommand(async () => await ExecuteShareCommand());
        }

        protected override async Task OnNavigatedToAsync(INavigationParameters parameters)
        {
            await base.OnNavigatedToAsync(parameters);
            // Read after base navigation handling; the keys "filepath" and "title" must match the
            // parameters the navigating page sends.
            FilePath = parameters.GetValue<string>("filepath");
            Title = parameters.GetValue<string>("title");
        }

        public string FilePath
        {
            get => _filePath;
            set => this.RaiseAndSetIfChanged(ref _filePath, value);
        }

        public DelegateCommand ShareCommand { get; private set; }
        private async Task ExecuteShareCommand()
        {
            // A second tap while the share sheet request is pending is ignored.
            if (IsBusy) return;
            try
            {
                IsBusy = true;
                var request = new ShareFileRequest
                {
                    Title = this.Title,
                    File = new ShareFile(FilePath)
                };
                // Failures from the platform share call are caught below and logged; the user gets
                // no alert.
                await Share.RequestAsync(request);
            }
            catch (Exception e)
            {
                LoggerService.Error(null,e);
            }
            finally
            {
                IsBusy = false;   
            }
        }
    }
}
