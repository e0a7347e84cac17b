/*
 * Code-behind for a Xamarin.Forms page whose content comes from its compiled XAML markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Calnorex.Dorvenia.Views.ClientPages.Dorvenia
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class SettingsPage : ContentPage
	{
		public SettingsPage()
		{
			// Builds the controls declared in the XAML; without this call the page has no content.
			InitializeComponent();
		}
	}
}
