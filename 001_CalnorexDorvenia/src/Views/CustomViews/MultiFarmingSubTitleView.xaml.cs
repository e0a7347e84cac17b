/*
 * Code-behind for a Xamarin.Forms content view whose layout is defined in XAML compiled at build
 * time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Calnorex.Dorvenia.Views.CustomViews
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MultiFarmingSubTitleView : ContentView
    {
        public MultiFarmingSubTitleView()
        {
            // Builds the XAML-declared children; named elements stay null until this call returns.
            InitializeComponent();
        }
    }
}
