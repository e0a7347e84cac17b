using System;
using Calnorex.ApiServer;
using Calnorex.Dorvenia.Commons;
using Calnorex.Dorvenia.Commons.Enums;
using Calnorex.Dorvenia.Services.Interfaces;
using Prism.Ioc;
using Xamarin.Essentials;
using Xunit;

namespace Calnorex.Dorvenia.Tests
{
    /// <summary>
    /// The request service through the app's HTTP layer: token header, refresh, session end,
    /// server down.
    /// </summary>
    [Collection("App")]
    public class HttpLayerTests
    {
        [Fact]
        public void ListCallsCarryTheTokenRefreshItAndReportTheEndOfSessionAndAServerDown()
        {
            var state = ApiServerHost.StateOf(AppSession.Server);
            AppSession.Run(async () =>
            {
                var app = await AppSession.LogIn();
                var requests = app.Container.Resolve<IRequestService>();
                Assert.Equal(ApiResult.Success, (await requests.GetContracts(2026, null, 1)).ApiResult);

                var token = Preferences.Get(PreferencesKey.Token, string.Empty);
                try
                {
                    state.ClockOffset = state.TokenLifetime + TimeSpan.FromMinutes(1);
                    Assert.Equal(ApiResult.Success, (await requests.GetContracts(2026, null, 1)).ApiResult);
                    Assert.NotEqual(token, Preferences.Get(PreferencesKey.Token, string.Empty));

                    state.ClockOffset = state.RefreshTokenLifetime + TimeSpan.FromDays(1);
                    Assert.Equal(ApiResult.TokenExpired, (await requests.GetContracts(2026, null, 1)).ApiResult);
                }
                finally
                {
                    state.ClockOffset = TimeSpan.Zero;
                }

                Preferences.Set(PreferencesKey.ServerUrl, "http://127.0.0.1:9");
                Assert.Equal(ApiResult.ServerError, (await requests.GetContracts(2026, null, 1)).ApiResult);
                Preferences.Set(PreferencesKey.ServerUrl, AppSession.ServerUrl);
            }, 120);
        }
    }
}
