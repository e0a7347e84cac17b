using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Calnorex.Dorvenia.Themes.Jalnodex
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class JalnodexTheme : ResourceDictionary
    {
        public JalnodexTheme()
        {
            // Fills this dictionary from JalnodexTheme.xaml; until it runs, none of the theme keys
            // exist.
            InitializeComponent();
        }
    }
}
