/*
 * Code-behind for a XAML-defined page whose constructor only builds its markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Calnorex.Dorvenia.Views.ClientPages.Dorvenia
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PricesPage : ContentPage
    {
        public PricesPage()
        {
            // Named elements from the XAML are null until this call runs.
            InitializeComponent();
        }
    }
}
