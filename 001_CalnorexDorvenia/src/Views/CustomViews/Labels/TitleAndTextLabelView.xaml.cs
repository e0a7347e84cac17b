/*
 * Code-behind for a XAML content view whose layout comes entirely from its markup; the constructor
 * only loads that markup.
 */
namespace Calnorex.Dorvenia.Views.CustomViews.Labels
{
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TitleAndTextLabelView : ContentView
    {
        public TitleAndTextLabelView()
        {
            InitializeComponent();
        }
    }
}
