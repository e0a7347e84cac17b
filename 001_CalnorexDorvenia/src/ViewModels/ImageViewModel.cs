/*
 * Shows one card's image and lets the user open that card's link. InitializeAsync reads the card,
 * title and image path from the navigation parameters, and GoToUrlCommand opens the card's Link in
 * the system browser. Both methods log and swallow any exception and reset IsBusy in finally, so a
 * failure does not leave the page stuck busy.
 */
using Calnorex.Dorvenia.Model.EntityWrappers;
using Calnorex.Dorvenia.Services.Interfaces;
using Prism.Commands;
using Prism.Navigation;
using ReactiveUI;
using System;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace Calnorex.Dorvenia.ViewModels
{
    public class ImageViewModel : ViewModelBase
    {
        private CardEntityWrapper _card;
        private string _image;

        public ImageViewModel(INavigationService navigationService,
                              IAlertDialogService alertDialogService,
                              IDatabaseService databaseService,
                              PageUpX.Core.Log.IPuxLogger puxLogger,
                              Helpers.Interfaces.IPreferencesHelper preferencesHelper)
            : base(navigationService, alertDialogService, databaseService, puxLogger, preferencesHelper)
        {
            GoToUrlCommand = new DelegateCommand(async () => await ExecuteGoToUrlCommand());
        }

        protected override async Task InitializeAsync(INavigationParameters parameters)
        {
            try
            {
                IsBusy = true;

                await base.InitializeAsync(parameters);

                // These keys match the ones MarketInformationViewModel sends when it navigates to
                // ImagePage: "image", "title" and "card".
                Card = parameters.GetValue<CardEntityWrapper>("card");
                Title = parameters.GetValue<string>("title");
                Image = parameters.GetValue<string>("image");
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

        public DelegateCommand GoToUrlCommand { get; private set; }

        private async Task ExecuteGoToUrlCommand()
        {
            try
            {
                // A null card or an empty Link does nothing. IsBusy is set before awaiting, so a
                // second tap during OpenAsync is ignored.
                if (!IsBusy && !string.IsNullOrEmpty(Card?.Link))
                {
                    IsBusy = true;

                    var url = Card.Link;

                    await Browser.OpenAsync(url);
                }
            }
            catch (Exception ex)
            {
                LoggerService.Error(null, ex);
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Card and Image raise change notifications, so bound views update once InitializeAsync
        /// assigns them.
        /// </summary>
        public CardEntityWrapper Card { get => _card; set => this.RaiseAndSetIfChanged(ref _card, value); }
        public string Image { get => _image; set => this.RaiseAndSetIfChanged(ref _image, value); }
    }
}
