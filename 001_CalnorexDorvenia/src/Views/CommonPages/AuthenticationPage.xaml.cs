/*
 * A Xamarin.Forms page built from its XAML markup, with no added logic.
 */
using Xamarin.Forms;

namespace Calnorex.Dorvenia.Views.CommonPages
{
    public partial class AuthenticationPage : ContentPage
    {
        public AuthenticationPage()
        {
            InitializeComponent();
        }
    }
}
