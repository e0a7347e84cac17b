using Plugin.FirebasePushNotification;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ViewModel;
using Xamarin.Essentials;
using Calnorex.Common;
using Prism.Services;

namespace Calnorex.Dorvenia.Views.ClientPages.Dorvenia
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class OffersByCerealsPage : ContentPage
	{
	}
}
