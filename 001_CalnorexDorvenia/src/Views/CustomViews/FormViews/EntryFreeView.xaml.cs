/*
 * Code-behind for a Xamarin.Forms content view whose XAML layout is compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Calnorex.Dorvenia.Views.CustomViews.FormViews
{
    [XamlCompilation(XamlCompilationOptions.Compile)]

    public partial class EntryFreeView : ContentView
    {
        public EntryFreeView()
        {
            // Builds the child elements declared in the paired XAML; without it the view stays
            // empty.
            InitializeComponent();
        }
    }
}
