using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Calnorex.Dorvenia.Themes.Dalvedor
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DalvedorTheme : ResourceDictionary
    {
        public DalvedorTheme()
        {
            // Loads the keys from DalvedorTheme.xaml; without this call the dictionary stays
            // empty.
            InitializeComponent();
        }
    }
}
