/*
 * Builds a data template whose cell shows each item's CustomView as its content, with a five-unit
 * bottom gap.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Calnorex.Dorvenia.Views.ClientPages.Dorvenia
{
	public partial class OfferSubscriptionPage : ContentPage
	{
		private static DataTemplate CreateCustomViewTemplate()
		{
			return new DataTemplate(() =>
			{
				var contentView = new ContentView
				{
					Margin = new Thickness(0, 0, 0, 5)
				};
				// The path is resolved against each item's binding context, so each item supplies
				// its own view.
				contentView.SetBinding(ContentView.ContentProperty, "CustomView");
				return contentView;
			});
		}
	}
}
