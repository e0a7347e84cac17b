/*
 * Code-behind for a compiled XAML ResourceDictionary; constructing it loads the entries declared
 * in its markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Calnorex.Dorvenia.Themes.Belmevia
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BelmeviaTheme : ResourceDictionary
    {
        public BelmeviaTheme()
        {
            InitializeComponent();
        }
    }
}
