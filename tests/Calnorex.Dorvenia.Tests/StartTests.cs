using Calnorex.Dorvenia.ViewModels;
using Calnorex.Dorvenia.Views.CommonPages;
using Xunit;

namespace Calnorex.Dorvenia.Tests
{
    /// <summary>
    /// The app opens on the login page.
    /// </summary>
    [Collection("App")]
    public class StartTests
    {
        [Fact]
        public void AppOpensOnTheLoginPage()
        {
            AppSession.Run(async () =>
            {
                AppSession.Start();
                await AppSession.Until(() => AppSession.CurrentPage is AuthenticationPage);

                Assert.IsType<AuthenticationPageViewModel>(AppSession.CurrentPage.BindingContext);
                Assert.Contains("[page] /NavigationPage/AuthenticationPage", AppSession.Printed);
            });
        }
    }
}
