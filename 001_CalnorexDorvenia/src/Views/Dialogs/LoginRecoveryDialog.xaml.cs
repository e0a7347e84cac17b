using System;
using System.Threading.Tasks;
using Calnorex.Dorvenia.Model.BusinessModel;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Calnorex.Dorvenia.Views.Dialogs
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class LoginRecoveryDialog : PopupPage
	{
		/// <summary>
		/// The caller supplies this completion source and awaits its Task. Each button sets it
		/// through TrySetResult, so a second click cannot overwrite the first outcome.
		/// </summary>
		private readonly TaskCompletionSource<LoginRecoveryBusinessModel> _tcs;

		public LoginRecoveryDialog(TaskCompletionSource<LoginRecoveryBusinessModel> tcs)
		{
			InitializeComponent();

			_tcs = tcs;
			TitleLabel.Text = "Mot de passe oublié";
			MessageLabel.Text = "Entrez votre identifiant afin d'entamer la procédure de récupération de mot de passe :";

			AcceptButton.Text = "OK";
			RefuseButton.Text = "Annuler";

			// Accept stays disabled until MailEntry_TextChanged sees non-whitespace text.
			AcceptButton.IsEnabled = false;
		}

		private async void AcceptButton_OnClicked(object sender, EventArgs e)
		{
			var recovery = new LoginRecoveryBusinessModel
			{
				Mail = MailEntry.Text
			};

			// The popup is popped before the result is set, so the awaiting caller resumes only
			// after the dialog has left the popup stack.
			await PopupNavigation.Instance.PopAsync();
			_tcs.TrySetResult(recovery);
		}

		private async void RefuseButton_OnClicked(object sender, EventArgs e)
		{
			await PopupNavigation.Instance.PopAsync();
			// A null result tells the caller the user cancelled.
			_tcs.TrySetResult(null);
		}

		private void MailEntry_TextChanged(object sender, TextChangedEventArgs e)
		{
			var text = e.NewTextValue;
			// Input such as "   " counts as empty and keeps Accept disabled.
			AcceptButton.IsEnabled = !string.IsNullOrWhiteSpace(text);
		}
	}
}
