/*
 * Code-behind for a reusable Xamarin.Forms content view whose layout is defined in compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Calnorex.Dorvenia.Views.CustomViews.FormViews
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EntryFreeUserCeretraceView : ContentView
    {
        public EntryFreeUserCeretraceView()
        {
            // Builds the XAML-defined child elements; without this call the view would render
            // empty.
            InitializeComponent();
        }
    }
}
