/*
 * Code-behind for a compiled-XAML page that adds no behavior of its own.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Calnorex.Dorvenia.Views.ClientPages.Dorvenia
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class OfferSubscriptionSummaryPage : ContentPage
	{
		public OfferSubscriptionSummaryPage()
		{
			// Builds the XAML-declared controls; named elements exist only after this call.
			InitializeComponent();
		}
	}
}
