/*
 * Code-behind for a compiled XAML content view; the constructor only loads its markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Calnorex.Dorvenia.Views.CustomViews
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoadingView : ContentView
    {
        
        public LoadingView()
        {
            // Builds the elements declared in the XAML; without it the view stays empty.
            InitializeComponent();
        }
    }
}
