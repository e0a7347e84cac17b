/*
 * Loads the page's markup and binds the page to a new view model.
 */
using System.Reactive;
using System.Reactive.Threading.Tasks;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;

namespace Calnorex.Dorvenia.Views.ClientPages.Dorvenia
{
    public partial class OffersByCerealsPage : ContentPage
    {
        public OffersByCerealsPage()
        {
            InitializeComponent();

            // Each page instance creates its own view model, so no view-model state is shared
            // between pages.
            BindingContext = new OffersByCerealsPageViewModel();
        }
    }
}
