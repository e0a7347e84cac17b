/*
 * Code-behind for a compiled XAML ResourceDictionary, filled with the entries from its markup when
 * constructed.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Calnorex.Dorvenia.Themes.Selrono
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SelronoTheme : ResourceDictionary
    {
        public SelronoTheme()
        {
            InitializeComponent();
        }
    }
}
