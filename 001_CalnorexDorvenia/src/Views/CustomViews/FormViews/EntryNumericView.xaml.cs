/*
 * Code-behind for a Xamarin.Forms content view whose layout comes from compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Calnorex.Dorvenia.Views.CustomViews.FormViews
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EntryNumericView : ContentView
    {
        public EntryNumericView()
        {
            // Builds the XAML-declared children; they're unavailable before this call.
            InitializeComponent();
        }
    }
}
