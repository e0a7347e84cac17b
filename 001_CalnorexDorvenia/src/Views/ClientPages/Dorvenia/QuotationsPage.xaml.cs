/*
 * Code-behind for a Xamarin.Forms page whose layout is compiled from its XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Calnorex.Dorvenia.Views.ClientPages.Dorvenia
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class QuotationsPage : ContentPage
    {
        public QuotationsPage()
        {
            // Creates the controls declared in the XAML.
            InitializeComponent();
        }
    }
}
