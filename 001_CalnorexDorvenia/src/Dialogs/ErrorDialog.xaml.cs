using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using System.Threading.Tasks;

namespace Calnorex.Dorvenia.Dialogs
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ErrorDialog : PopupPage
    {
        private readonly TaskCompletionSource<bool> _tcs;

        public ErrorDialog(string title = "Erreur", string message = null, TaskCompletionSource<bool> tcs = null)
        {
            InitializeComponent();

            _tcs = tcs;
            MessageLabel.Text = message;
            TitleLabel.Text = title;
            TitleLabel.IsVisible = !string.IsNullOrEmpty(title);
        }

        async void OnCloseButtonClicked(object sender, System.EventArgs e)
        {
            await PopupNavigation.Instance.PopAsync();
        }

        protected override void OnDisappearing()
        {
            _tcs?.SetResult(true);

            base.OnDisappearing();
        }
    }
}
