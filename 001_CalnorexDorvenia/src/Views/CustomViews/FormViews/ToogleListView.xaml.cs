/*
 * Code-behind for a XAML-defined content view, compiled at build time and loaded on construction.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Calnorex.Dorvenia.Views.CustomViews.FormViews
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ToogleListView : ContentView
    {
        public ToogleListView()
        {
            // Builds the elements declared in the paired XAML; named elements stay null until this
            // runs.
            InitializeComponent();
        }
    }
}
