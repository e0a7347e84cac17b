/*
 * Code-behind for a Xamarin.Forms page whose XAML layout is compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Calnorex.Dorvenia.Views.CommonPages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class QrcodePage : ContentPage
    {
        public QrcodePage()
        {
            // Builds the XAML-declared content before the page is used.
            InitializeComponent();
        }        
    }
}
