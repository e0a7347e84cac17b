/*
 * Builds this content page by loading its XAML layout, which is compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Calnorex.Dorvenia.Views.ClientPages.Dorvenia
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DeliveriesAgriPage : ContentPage
    {
        public DeliveriesAgriPage()
        {
            // Named XAML elements stay null until this call creates them.
            InitializeComponent();
        }
    }
}
