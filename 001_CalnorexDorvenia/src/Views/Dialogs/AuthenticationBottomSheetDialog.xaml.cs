/*
 * Shows an authentication bottom sheet and reports the user's choice through a
 * TaskCompletionSource that the caller passes in and awaits. Each handler completes that task:
 * with a tuple of the chosen method and any password, or with null when the sheet is dismissed.
 * TrySetResult means only the first outcome counts.
 */
using Calnorex.Dorvenia.Commons.Enums;
using Plugin.Fingerprint;
using Rg.Plugins.Popup.Services;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Calnorex.Dorvenia.Views.Dialogs
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AuthenticationBottomSheetDialog : Rg.Plugins.Popup.Pages.PopupPage
    {
        /// <summary>
        /// The caller should read a null result as a dismissal.
        /// </summary>
        private TaskCompletionSource<Tuple<AuthenticationBottomSheetResult, string>> _tcs;

        public AuthenticationBottomSheetDialog(TaskCompletionSource<Tuple<AuthenticationBottomSheetResult, string>> tcs)
        {
            InitializeComponent();

            _tcs = tcs;

            // The fingerprint option stays hidden until OnAppearing confirms that fingerprint
            // authentication is available.
            RequiredPasswordLabel.IsVisible = false;
            ImageFingerprint.IsVisible = false;
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();

            // This check runs each time the sheet appears.
            ImageFingerprint.IsVisible = await CrossFingerprint.Current.IsAvailableAsync(false);
        }

        protected override bool OnBackButtonPressed()
        {
            // Completes the task with null as a cancel, then lets the base class handle back
            // navigation.
            _tcs.TrySetResult(null);
            return base.OnBackButtonPressed();
        }

        private void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            _tcs.TrySetResult(null);
            PopupNavigation.Instance.PopAllAsync(true);
        }
        private void PanGestureRecognizer_PanUpdated(object sender, PanUpdatedEventArgs e)
        {
            // Only a finished pan dismisses the sheet; updates while the pan is still moving are
            // ignored.
            if (e.StatusType == GestureStatus.Completed)
            {
                _tcs.TrySetResult(null);
                PopupNavigation.Instance.PopAllAsync(true);
            }
        }
        private void OnValidate(object sender, EventArgs e)
        {
            // An empty password shows the required label, keeps the sheet open and leaves the task
            // incomplete.
            if (string.IsNullOrEmpty(EntryPassword.Text))
            {
                RequiredPasswordLabel.IsVisible = true;
            }
            else
            {
                PopupNavigation.Instance.PopAsync(true);

                _tcs.TrySetResult(new Tuple<AuthenticationBottomSheetResult, string>(AuthenticationBottomSheetResult.Password, EntryPassword.Text));
            }
        }
        private void OnFingerprint(object sender, EventArgs e)
        {
            PopupNavigation.Instance.PopAsync(true);

            // No fingerprint check happens here; the sheet only reports the choice, with an empty
            // string as the second item.
            _tcs.TrySetResult(new Tuple<AuthenticationBottomSheetResult, string>(AuthenticationBottomSheetResult.Fingerprint, string.Empty));
        }
        private void OnForgotPassword(object sender, EventArgs e)
        {
            PopupNavigation.Instance.PopAsync(true);

            _tcs.TrySetResult(new Tuple<AuthenticationBottomSheetResult, string>(AuthenticationBottomSheetResult.ForgotPassword, string.Empty));
        }
    }
}
