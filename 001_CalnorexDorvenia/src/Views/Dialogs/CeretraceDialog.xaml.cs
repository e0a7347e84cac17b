using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Pages;
using Calnorex.Dorvenia.Commons.Enums;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Calnorex.Dorvenia.Views.Dialogs
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CeretraceDialog : PopupPage
    {
        /// <summary>
        /// Completion source the caller awaits. Every exit path completes it with TrySetResult, so
        /// a later second completion, such as a background tap after a button press, is ignored.
        /// </summary>
        private readonly TaskCompletionSource<CeretraceDialogResult> _tcs;
        /// <summary>
        /// Result returned by the single OK button. It becomes KO when errors are shown.
        /// </summary>
        private CeretraceDialogResult _okButtonValue = CeretraceDialogResult.OK;
        /// <summary>
        /// Result for a background tap or the back button. It stays at the enum's default when no
        /// dictionary has entries.
        /// </summary>
        private CeretraceDialogResult _cancelButtonValue;

        public CeretraceDialog(Dictionary<string, string> infos, Dictionary<string, string> warnings, Dictionary<string, string> errors, TaskCompletionSource<CeretraceDialogResult> tcs)
        {
            _tcs = tcs;
            InitializeComponent();
            // Everything starts hidden with only OK visible, so null or empty dictionaries give a
            // bare dialog with one OK button.
            StackInformations.IsVisible = StackWarnings.IsVisible = StackErrors.IsVisible = false;
            ConfirmButtons.IsVisible = false;
            OkButton.IsVisible = true;
            if (infos != null && infos.Any())
            {
                StackInformations.IsVisible = true;
                // Only the dictionary values are listed; the keys are not shown.
                BindableLayout.SetItemsSource(ListInformations, infos.Select(x => x.Value));
                _cancelButtonValue = CeretraceDialogResult.OK;
            }

            // Sections are applied in the order infos, warnings, errors, and later ones overwrite
            // the button settings. With warnings and errors both present, only OK shows and it
            // returns KO.
            if (warnings != null && warnings.Any())
            {
                StackWarnings.IsVisible = true;
                BindableLayout.SetItemsSource(ListWarnings, warnings.Select(x => x.Value));
                ConfirmButtons.IsVisible = true;
                OkButton.IsVisible = false;
                _cancelButtonValue = CeretraceDialogResult.Cancel;
            }

            if (errors != null && errors.Any())
            {
                StackErrors.IsVisible = true;
                BindableLayout.SetItemsSource(ListErrors, errors.Select(x => x.Value));
                _okButtonValue = CeretraceDialogResult.KO;
                ConfirmButtons.IsVisible = false;
                OkButton.IsVisible = true;
                _cancelButtonValue = CeretraceDialogResult.Cancel;
            }
        }

        async void OkButton_OnClicked(object sender, System.EventArgs e)
        {
            // The popup is removed before the result is set, so awaiting code resumes after the
            // dialog has closed.
            await PopupNavigation.Instance.PopAsync(true);
            _tcs.TrySetResult(_okButtonValue);
        }

        async void AcceptButton_OnClicked(object sender, System.EventArgs e)
        {
            await PopupNavigation.Instance.PopAsync(true);
            _tcs.TrySetResult(CeretraceDialogResult.Confirm);
        }

        async void RefuseButton_OnClicked(object sender, System.EventArgs e)
        {
            await PopupNavigation.Instance.PopAsync(true);
            _tcs.TrySetResult(CeretraceDialogResult.Cancel);
        }

        protected override bool OnBackgroundClicked()
        {
            // The result is set before the base handling runs. Closing the popup is left to the
            // base class.
            _tcs.TrySetResult(_cancelButtonValue);
            return base.OnBackgroundClicked();
        }

        protected override bool OnBackButtonPressed()
        {
            _tcs.TrySetResult(_cancelButtonValue);
            return base.OnBackButtonPressed();
        }
    }
}
