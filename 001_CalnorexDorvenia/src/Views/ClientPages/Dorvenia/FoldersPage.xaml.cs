/*
 * Code-behind for a Xamarin.Forms page whose layout comes from its XAML, compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Calnorex.Dorvenia.Views.ClientPages.Dorvenia
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FoldersPage : ContentPage
    {
        public FoldersPage()
        {
            // Builds the XAML-declared controls, so named elements are null until this runs.
            InitializeComponent();
        }
    }
}
