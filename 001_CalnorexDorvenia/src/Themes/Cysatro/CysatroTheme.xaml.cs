using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Calnorex.Dorvenia.Themes.Cysatro
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CysatroTheme : ResourceDictionary
    {
        public CysatroTheme()
        {
            // Loads CysatroTheme.xaml, where logoScale is 1.5 on Android and 1 on iOS.
            InitializeComponent();
        }
    }
}
