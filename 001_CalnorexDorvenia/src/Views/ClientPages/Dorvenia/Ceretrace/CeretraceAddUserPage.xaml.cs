/*
 * Code-behind for a Xamarin.Forms page whose layout and behaviour come entirely from its compiled
 * XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Calnorex.Dorvenia.Views.ClientPages.Dorvenia.Ceretrace
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CeretraceAddUserPage : ContentPage
    {
        public CeretraceAddUserPage()
        {
            // Builds the XAML-defined controls; named elements are null until this runs.
            InitializeComponent();
        }
    }
}
