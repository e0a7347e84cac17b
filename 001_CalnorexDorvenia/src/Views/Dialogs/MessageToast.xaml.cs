/*
 * Shows a caller-supplied string in a popup page's XAML-defined Message element.
 */
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Calnorex.Dorvenia.Views.Dialogs
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MessageToast : PopupPage
    {
        public MessageToast(string message)
        {
            InitializeComponent();

            // Message is created by InitializeComponent, so this assignment must follow it.
            Message.Text = message;
        }
    }
}
