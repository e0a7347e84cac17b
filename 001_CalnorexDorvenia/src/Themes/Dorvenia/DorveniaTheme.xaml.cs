using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Calnorex.Dorvenia.Themes.Dorvenia
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DorveniaTheme : ResourceDictionary
    {
        public DorveniaTheme()
        {
            // Fills this dictionary from DorveniaTheme.xaml; until it runs, none of the theme keys
            // exist.
            InitializeComponent();
        }
    }
}
