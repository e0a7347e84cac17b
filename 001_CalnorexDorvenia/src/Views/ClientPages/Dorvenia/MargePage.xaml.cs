/*
 * Code-behind for a Xamarin.Forms page whose constructor only builds its XAML-defined layout.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Calnorex.Dorvenia.Views.ClientPages.Dorvenia
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MargePage : ContentPage
    {
        public MargePage()
        {
            // Creates the XAML controls; named elements stay null until this call runs.
            InitializeComponent();
        }
    }
}
