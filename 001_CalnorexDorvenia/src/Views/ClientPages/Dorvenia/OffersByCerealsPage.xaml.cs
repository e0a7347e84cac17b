/*
 * Code-behind for a Xamarin.Forms page whose layout is declared in XAML and compiled at build
 * time.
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
            // Builds the XAML-declared controls; named elements stay null until this call runs.
            InitializeComponent();
        }
    }
}
