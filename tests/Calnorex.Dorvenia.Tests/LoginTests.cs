using Calnorex.Dorvenia.Commons.Enums;
using Calnorex.Dorvenia.ViewModels;
using Calnorex.Dorvenia.Views.CommonPages;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xunit;

namespace Calnorex.Dorvenia.Tests
{
    /// <summary>
    /// A user logs in again after a log out.
    /// </summary>
    [Collection("App")]
    public class LoginTests
    {
        [Fact]
        public void AfterLoggingOutTheUserLogsBackInToTheirFarmsData()
        {
            AppSession.Run(async () =>
            {
                var app = await AppSession.LogIn();
                ((ViewModelBase)AppSession.CurrentPage.BindingContext).OnNavigateCommand.Execute(NavigationPageEnum.Logout);
                await AppSession.Until(() => AppSession.CurrentPage is AuthenticationPage);
                Assert.Equal(string.Empty, Preferences.Get("SelectedCompanyIds", string.Empty));

                app = await AppSession.LogIn();
                var home = (HomePageViewModel)((TabbedPage)((NavigationPage)app.MainPage).RootPage).Children[0].BindingContext;
                Assert.Equal("101-102", Preferences.Get("SelectedCompanyIds", string.Empty));
                await AppSession.Until(() => home.CardList.Count == 2);
            }, 120);
        }
    }
}
