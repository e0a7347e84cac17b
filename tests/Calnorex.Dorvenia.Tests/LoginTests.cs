using System.Linq;
using Xamarin.Forms;
using Xunit;

namespace Calnorex.Dorvenia.Tests
{
    /// <summary>
    /// J2: log in, first sync, tabbed home.
    /// </summary>
    [Collection("App")]
    public class LoginTests
    {
        [Fact]
        public void AgriUserLogsInAndReachesTheTabsItsRightsAllow()
        {
            AppSession.Run(async () =>
            {
                var app = await AppSession.LogIn();
                var tabs = (TabbedPage)((NavigationPage)app.MainPage).RootPage;
                Assert.Equal(new[] { "HomePage", "MarketInformationPage", "MyDataPage", "OffersPage" }, tabs.Children.Select(x => x.GetType().Name));
            }, 120);
        }
    }
}
