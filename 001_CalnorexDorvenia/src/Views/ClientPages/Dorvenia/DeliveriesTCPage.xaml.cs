/*
 * Xamarin.Forms page whose content comes from its build-time compiled XAML; the code-behind adds
 * no logic.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Calnorex.Dorvenia.Views.ClientPages.Dorvenia
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DeliveriesTCPage : ContentPage
    {
        public DeliveriesTCPage()
        {
            // Loads the XAML-declared controls; they are unavailable until this runs.
            InitializeComponent();
        }
    }
}
