using Calnorex.Dorvenia.Services.Interfaces;
using Calnorex.Dorvenia.ViewModels;
using Plugin.CurrentActivity;
using Prism.Ioc;
using Xamarin.Forms;
using Xunit;

namespace Calnorex.Dorvenia.Tests
{
    /// <summary>
    /// The theme follows the mode; the status bar takes its colour.
    /// </summary>
    [Collection("App")]
    public class ThemeTests
    {
        /// <summary>
        /// The login page has the base theme, the agri home the agri colours and the TC home the
        /// TC colours; the status-bar colour goes through the one IStatusBarStyleManager that the
        /// container and DependencyService both give.
        /// </summary>
        [Theory]
        [InlineData("jdupont", "Ble2026!", "#FF6FBC36", "#FF00961A")]
        [InlineData("mmartin", "Tc2026!", "#FFEF9625", "#FFEF7425")]
        public void ThemeFollowsTheMode(string login, string password, string primary, string statusBar)
        {
            AppSession.Run(async () =>
            {
                var app = AppSession.Start();
                await AppSession.Until(() => AppSession.CurrentPage?.BindingContext is AuthenticationPageViewModel);
                await AppSession.Until(() => StatusBar() == Hex("BackgroundColor"));
                Assert.Equal("#FF27845E", Hex("PrimaryColor"));
                Assert.Same(app.Container.Resolve<IStatusBarStyleManager>(), DependencyService.Get<IStatusBarStyleManager>());

                await AppSession.LogIn(login, password);
                await AppSession.Until(() => StatusBar() == statusBar);
                Assert.Equal(primary, Hex("PrimaryColor"));
                Assert.Equal(statusBar, Hex("PrimaryColorDark"));
            }, 120);
        }

        private static string Hex(string key) => ((Color)Application.Current.Resources[key]).ToHex();

        private static string StatusBar()
            => CrossCurrentActivity.Current.Activity.Window.StatusBarColor is Android.Graphics.Color c ? $"#FF{c.R:X2}{c.G:X2}{c.B:X2}" : null;
    }
}
