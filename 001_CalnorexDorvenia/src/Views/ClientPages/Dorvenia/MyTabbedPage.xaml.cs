/*
 * Tabbed page that copies the selected tab's view model title onto its own, broadcasts a resume
 * message on each tab change, and turns back presses on non-home tabs into a message.
 */
using Calnorex.Dorvenia.ViewModels;
using Prism;
using Prism.Ioc;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;
using Xamarin.Forms.Xaml;

namespace Calnorex.Dorvenia.Views.ClientPages.Dorvenia
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class MyTabbedPage : Xamarin.Forms.TabbedPage
	{
		public MyTabbedPage()
		{
			InitializeComponent();
		}
		protected override void OnCurrentPageChanged()
		{
			base.OnCurrentPageChanged();
			(BindingContext as MyTabbedPageViewModel).Title = (CurrentPage.BindingContext as ViewModelBase).Title;
			MessagingCenter.Send<string>("OnResume", "OnResume");
		}
		protected override bool OnBackButtonPressed()
		{

			var currentTab = ((Xamarin.Forms.Application.Current.MainPage as NavigationPage)?.CurrentPage as MyTabbedPage);

			if (currentTab != null)
			{
				if (!(currentTab.CurrentPage is HomePage))
				{
					MessagingCenter.Send<string>("Home", "Back");
					// Returning true consumes the press, so only the home tab, or a page not under
					// a main NavigationPage, gets default back handling.
					return true;
				}
			}
			return base.OnBackButtonPressed();
		}
	}
}
