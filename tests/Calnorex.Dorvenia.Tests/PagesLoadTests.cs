using System.Linq;
using System.Windows.Input;
using Calnorex.Dorvenia.ViewModels;
using Calnorex.Dorvenia.Views.ClientPages.Dorvenia;
using Calnorex.Dorvenia.Views.CommonPages;
using Rg.Plugins.Popup.Services;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xunit;

namespace Calnorex.Dorvenia.Tests
{
    /// <summary>
    /// The pages and dialogs that no job test opens load with their view model, opened as the app
    /// opens them: login recovery and the QR code page from the login page, the market news
    /// image page off Android.
    /// </summary>
    [Collection("App")]
    public class PagesLoadTests
    {
        [Fact]
        public void LoginRecoveryQrCodeAndImagePagesOpen()
        {
            AppSession.Run(async () =>
            {
                var login = await AppSession.StartOnLoginPage();
                Tap(login.ForgotLoginCommand);
                await AppSession.Until(() => AppSession.WasPrinted("[popup] LoginRecoveryDialog"));
                await PopupNavigation.Instance.PopAllAsync();

                for (var i = 0; i < 5; i++)
                    Tap(login.GoToQrCodeCommand);
                await AppSession.Until(() => AppSession.CurrentPage is QrcodePage { BindingContext: QrcodePageViewModel });

                var app = await AppSession.LogIn();
                var tabs = (TabbedPage)((NavigationPage)app.MainPage).RootPage;
                tabs.CurrentPage = tabs.Children[1];
                var market = (MarketInformationViewModel)tabs.Children[1].BindingContext;
                await AppSession.Until(() => market.Cards?.Count == 3);
                try
                {
                    DeviceInfo.Platform = DevicePlatform.iOS;
                    market.OnZoomCommand.Execute(market.Cards[0]);
                    await AppSession.Until(() => AppSession.CurrentPage is ImagePage { BindingContext: ImageViewModel image } && image.Image != null);
                    Assert.EndsWith("Image501.png", ((ImageViewModel)AppSession.CurrentPage.BindingContext).Image);
                }
                finally
                {
                    DeviceInfo.Platform = DevicePlatform.Android;
                }
            }, 120);
        }

        /// <summary>
        /// Taps the view of the page on top whose tap recognizer runs <paramref name="command"/>.
        /// </summary>
        private static void Tap(ICommand command)
        {
            var view = AppSession.Descendants(AppSession.CurrentPage).OfType<View>().First(v => v.GestureRecognizers.OfType<TapGestureRecognizer>().Any(x => x.Command == command));
            view.GestureRecognizers.OfType<TapGestureRecognizer>().First(x => x.Command == command).SendTapped(view);
        }
    }
}
