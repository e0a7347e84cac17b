/*
 * Xamarin.Forms content view that only builds its compiled XAML layout when constructed.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Calnorex.Dorvenia.Views.CustomViews.FormViews
{

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DatePickerView : ContentView
    {
        public DatePickerView()
        {
            // Without this call, the view's XAML-declared child elements are never created.
            InitializeComponent();
        }
    }
}
