/*
 * Code-behind for a content page whose layout is defined in XAML and compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;
using Xamarin.Forms.Xaml;

namespace Calnorex.Dorvenia.Views.ClientPages.Dorvenia
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OffersByCerealsPage : ContentPage
    {
        public OffersByCerealsPage()
        {
            // Builds the page from its XAML; controls named in the markup stay null until this
            // call.
            InitializeComponent();
        }
        
    }
}
