/*
 * Page whose content comes entirely from its compiled XAML, with no code-behind logic.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Calnorex.Dorvenia.Views.ClientPages.Dorvenia
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PdfReaderView : ContentPage
    {
        public PdfReaderView()
        {
            // Builds the XAML-declared controls; without it the page shows nothing.
            InitializeComponent();
        }
    }
}
