/*
 * Provides a Xamarin.Forms resource dictionary filled from its compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Calnorex.Dorvenia.Themes.Zalvono
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ZalvonoTheme : ResourceDictionary
    {
        public ZalvonoTheme()
        {
            // Without this call, the dictionary holds none of its XAML-defined entries.
            InitializeComponent();
        }
    }
}
