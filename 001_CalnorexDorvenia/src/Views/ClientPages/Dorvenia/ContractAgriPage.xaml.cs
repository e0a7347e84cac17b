/*
 * Code-behind for a Xamarin.Forms page whose layout comes from its compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Calnorex.Dorvenia.Views.ClientPages.Dorvenia
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ContractAgriPage : ContentPage
    {
        public ContractAgriPage()
        {
            // Builds the XAML-declared controls, so it must run before any of them is used.
            InitializeComponent();
        }
    }
}
