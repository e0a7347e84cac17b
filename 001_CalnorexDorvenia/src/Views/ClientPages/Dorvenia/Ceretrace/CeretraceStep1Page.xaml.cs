/*
 * Code-behind for a Xamarin.Forms page whose content comes entirely from its compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Calnorex.Dorvenia.Views.ClientPages.Dorvenia.Ceretrace
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CeretraceStep1Page : ContentPage
    {
        public CeretraceStep1Page()
        {
            // Builds the XAML-declared controls, so named elements are usable only after this
            // call.
            InitializeComponent();
        }
    }
}
