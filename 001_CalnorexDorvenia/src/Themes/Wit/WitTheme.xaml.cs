using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Calnorex.Dorvenia.Themes.Wit
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WitTheme : ResourceDictionary
    {
        /// <summary>
        /// Defines the same keys as ZalvonoTheme; keep both key sets matching.
        /// </summary>
        public WitTheme()
        {
            InitializeComponent();
        }
    }
}
