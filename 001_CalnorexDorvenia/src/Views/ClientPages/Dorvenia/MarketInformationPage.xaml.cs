using Calnorex.Dorvenia.Model.EntityWrappers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Calnorex.Dorvenia.Views.ClientPages.Dorvenia
{
    /// <summary>
    /// Market information tab ("MarketInformations"): the news cards of MarketInformationViewModel.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MarketInformationPage : ContentPage
    {
        public MarketInformationPage()
        {
            InitializeComponent();

            // The view model sends "SelectedActu" with the card to show (the one opened from the
            // home carousel, or the first one when the tab is left): the list scrolls to it.
            MessagingCenter.Subscribe<string, CardEntityWrapper>(this, "SelectedActu", (sender, card) =>
            {
                if (card != null)
                    CardsView.ScrollTo(card, position: ScrollToPosition.Start, animate: false);
            });
        }
    }
}
