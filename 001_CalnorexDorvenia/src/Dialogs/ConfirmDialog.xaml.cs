using System;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Calnorex.Dorvenia.Dialogs
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ConfirmDialog : PopupPage
    {
        /// <summary>
        /// Completed once with the user's answer; TrySetResult makes later completions no-ops, so a
        /// second tap or a back press after a button tap keeps the first answer.
        /// </summary>
        private readonly TaskCompletionSource<bool> _tcs;

        public ConfirmDialog(string title, string subTitle, string message, string noText, string yesText,
            TaskCompletionSource<bool> tcs)
        {
            _tcs = tcs;
            
            InitializeComponent();

            TitleLabel.Text = title;

            SubTitle.Text = subTitle;
            // Hidden for null or empty subtitles, so the XAML placeholder text never shows.
            SubTitle.IsVisible = !string.IsNullOrEmpty(subTitle);

            MessageLabel.Text = message;
            
            AcceptButton.Text = yesText;
            RefuseButton.Text = noText;
        }
        
        /// <summary>
        /// Pops before completing, so an awaiting caller resumes only after this popup has left the
        /// stack.
        /// </summary>
        private async void AcceptButton_OnClicked(object sender, EventArgs e)
        {
            await PopupNavigation.Instance.PopAsync();
            _tcs.TrySetResult(true);
        }
        
        private async void RefuseButton_OnClicked(object sender, EventArgs e)
        {
            await PopupNavigation.Instance.PopAsync();
            _tcs.TrySetResult(false);
        }

        protected override bool OnBackgroundClicked()
        {
            _tcs.TrySetResult(false);
            // The base call closes the popup because CloseWhenBackgroundIsClicked is set.
            return base.OnBackgroundClicked();
        }

        protected override bool OnBackButtonPressed()
        {
            _tcs.TrySetResult(false);
            return base.OnBackButtonPressed();
        }
    }
}
