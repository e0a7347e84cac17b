/*
 * Builds the page from its XAML, then casts its binding context to the view model and calls Load
 * on it.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Calnorex.Dorvenia.Views.ClientPages.Dorvenia
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OffersByCerealsPage : ContentPage
    {
        public OffersByCerealsPage()
        {
            // Runs before the cast so any binding context set in the markup exists; a null context
            // makes the Load call throw.
            InitializeComponent();
            ((OffersByCerealsPageViewModel)BindingContext).Load();
        }
    }
}
