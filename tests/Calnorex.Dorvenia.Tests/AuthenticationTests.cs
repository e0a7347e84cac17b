using System;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Calnorex.ApiServer;
using Calnorex.Dorvenia.Commons.Enums;
using Calnorex.Dorvenia.Dialogs;
using Calnorex.Dorvenia.Helpers.Interfaces;
using Calnorex.Dorvenia.Services.Interfaces;
using Calnorex.Dorvenia.ViewModels;
using Calnorex.Dorvenia.Views.CommonPages;
using Calnorex.Dorvenia.Views.Dialogs;
using Plugin.Fingerprint;
using Prism.Ioc;
using Rg.Plugins.Popup.Services;
using SkiaSharp;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xunit;
using ZXing;
using ZXing.Net.Mobile.Forms;

namespace Calnorex.Dorvenia.Tests
{
    /// <summary>
    /// Log in, biometric login, login recovery, QR environment switch, e-mail logs, sync; and the
    /// rules they rest on.
    /// </summary>
    [Collection("App")]
    public class AuthenticationTests
    {
        private static ApiState State => ApiServerHost.StateOf(AppSession.Server);

        /// <summary>
        /// Starts the app with the fingerprint sensor off and returns its login view model.
        /// </summary>
        private static async Task<AuthenticationPageViewModel> LoginPage()
        {
            SimulatedSensor.Available = false;
            return await AppSession.StartOnLoginPage();
        }

        /// <summary>
        /// Fills the login form, taps "log in" and waits for the popup or the tabbed home.
        /// </summary>
        private static async Task<AuthenticationPageViewModel> Submit(string login, string password)
        {
            var viewModel = await LoginPage();
            viewModel.Login = login;
            viewModel.Password = password;
            viewModel.LoginCommand.Execute();
            await AppSession.Until(() => PopupNavigation.Instance.PopupStack.Any() || Tabs() != null, 60);
            return viewModel;
        }

        private static void Shown(string message)
            => Assert.True(AppSession.Printed.Any(x => x.StartsWith("[popup]") && x.Contains(message)), string.Join("\n", AppSession.Printed));

        private static TabbedPage Tabs() => (Application.Current.MainPage as NavigationPage)?.RootPage as TabbedPage;

        private static T Resolve<T>() => ((App)Application.Current).Container.Resolve<T>();

        private static async Task ClosePopups()
        {
            await PopupNavigation.Instance.PopAllAsync();
            await AppSession.Until(() => !PopupNavigation.Instance.PopupStack.Any());
        }

        private static void Tap(Button button) => ((IButtonController)button).SendClicked();

        [Fact]
        public void LogInStoresTheUserItsRightsAndTokensThenShowsTheTabs()
        {
            AppSession.Run(async () =>
            {
                await Submit("mmartin", "Tc2026!");

                Assert.Equal(new[] { "HomePage", "MarketInformationPage", "FoldersPage", "PricesPage" }, Tabs().Children.Select(x => x.GetType().Name));
                var database = Resolve<IDatabaseService>();
                var preferences = Resolve<IPreferencesHelper>();
                var user = await database.GetUser();
                Assert.Equal("mmartin", user.Username);
                Assert.Equal("Tc2026!", await Resolve<IEncryptionHelper>().GetDecryptPassword(await database.GetUserEncryptedPassword()));
                Assert.NotEqual("Tc2026!", await database.GetUserEncryptedPassword());
                Assert.Equal(PermissionAccessLevel.Write, user.Permissions.First(x => x.Code == PermissionCode.SwitchFolder).AccessLevel);
                Assert.True(preferences.IsUserTC);
                Assert.False(string.IsNullOrEmpty(preferences.Token));
                Assert.True(database.IsTokenValide());
            }, 120);
        }

        /// <summary>
        /// Started again as the host starts it, the app asks for the stored user's fingerprint
        /// and logs in with the stored password, which a TC user's form never shows.
        /// </summary>
        [Fact]
        public void AfterARestartTheFingerprintLogsTheStoredUserIn()
        {
            AppSession.Run(async () =>
            {
                await AppSession.LogIn("mmartin", "Tc2026!");
                await AppSession.PreviousAppQuiet();
            }, 120);
            SimulatedSensor.Available = true;
            try
            {
                AppSession.OnMainThread(() => AppSession.Start());
                AppSession.Run(async () =>
                {
                    await AppSession.Until(() => Tabs() != null && AppSession.WasPrinted("[page] /NavigationPage/MyTabbedPage"), 60);
                    Assert.Contains(Tabs().Children, x => x is Views.ClientPages.Dorvenia.FoldersPage);
                    await AppSession.PreviousAppQuiet();
                }, 120);
            }
            finally
            {
                SimulatedSensor.Available = false;
            }
        }

        /// <summary>
        /// Five taps on the logo open the scanner; a QR code naming a server and an environment,
        /// once confirmed, switches to them, and the next start, given no server, keeps both.
        /// </summary>
        [Fact]
        public void TheEnvironmentAQrCodeChoseStaysAtTheNextStart()
        {
            var serverUrl = AppSession.ServerUrl.Replace("127.0.0.1", "localhost");
            var code = new BarcodeWriterPixelData { Format = BarcodeFormat.QR_CODE, Options = { Width = 300, Height = 300 } }
                .Write($"{{\"serverUrl\":\"{serverUrl}\",\"environment\":\"recette\"}}");
            var png = SKImage.FromPixelCopy(new SKImageInfo(code.Width, code.Height, SKColorType.Bgra8888), code.Pixels).Encode().ToArray();
            try
            {
                AppSession.Run(async () =>
                {
                    var login = await LoginPage();
                    var logo = MenuAndSettingsTests.Taps(AppSession.CurrentPage).First(x => x.Command == login.GoToQrCodeCommand);
                    for (var i = 0; i < 5; i++)
                        logo.Command.Execute(null);
                    await AppSession.Until(() => AppSession.CurrentPage is QrcodePage);
                    Assert.NotNull(SimulatedCamera.Show(png));
                    await AppSession.Until(() => PopupNavigation.Instance.PopupStack.Any(x => x is ConfirmDialog));
                    Tap(PopupNavigation.Instance.PopupStack.OfType<ConfirmDialog>().Single().FindByName<Button>("AcceptButton"));
                    await AppSession.Until(() => AppSession.WasPrinted("[popup] ErrorDialog") && AppSession.CurrentPage is AuthenticationPage);
                    await ClosePopups();

                    AppSession.Start(keepServer: true);
                    await AppSession.Until(() => AppSession.CurrentPage is AuthenticationPage page && AppSession.Descendants(page).OfType<Label>().Any(x => x.Text == "(recette)"));
                    Assert.Equal(serverUrl, Resolve<IPreferencesHelper>().ServerUrl);
                });
            }
            finally
            {
                Preferences.Set(Commons.PreferencesKey.Environment, Commons.Settings.Environment);
                Preferences.Set(Commons.PreferencesKey.ServerUrl, AppSession.ServerUrl);
            }
        }

        [Fact]
        public void PasswordRecoveryTakesTheLogin()
        {
            AppSession.Run(async () =>
            {
                await LoginPage();
                var link = (View)AppSession.Descendants(AppSession.CurrentPage).OfType<Label>().Single(x => x.Text == "Mot de passe oublié ?").Parent;
                ((TapGestureRecognizer)link.GestureRecognizers[0]).SendTapped(link);
                await AppSession.Until(() => PopupNavigation.Instance.PopupStack.LastOrDefault() is LoginRecoveryDialog);
                var dialog = PopupNavigation.Instance.PopupStack.Last();
                dialog.FindByName<Entry>("MailEntry").Text = "jdupont";
                Tap(dialog.FindByName<Button>("AcceptButton"));
                await AppSession.Until(() => AppSession.Printed.Any(x => x.StartsWith("[popup] ErrorDialog: Succès")));
                await ClosePopups();
            });
        }

        /// <summary>
        /// With local data wiped, the log in runs the full sync, whose page's bar ends full; at the
        /// next log in, the sync loads again what the server dates newer than what is stored.
        /// </summary>
        [Fact]
        public void FullSyncShowsItsProgressThenALaterLogInLoadsWhatIsNewer()
        {
            var wheat = State.List("referentiels").First(x => (long)x["id"] == 1 && (string)x["type"] == "culture");
            var dated = (string)wheat["dateMaj"];
            AppSession.Run(async () =>
            {
                try
                {
                    new Helpers.PreferencesHelper().Sync = true;
                    var login = AppSession.LogIn();
                    await AppSession.Until(() => AppSession.CurrentPage is Views.ClientPages.Dorvenia.LoadingPage, 60);
                    var bar = AppSession.Descendants(AppSession.CurrentPage).OfType<ProgressBar>().Single();
                    await login;
                    Assert.True(bar.IsVisible && bar.Progress == 1);

                    var loaded = await Resolve<IDatabaseService>().GetReferencesLastUpdateDate(ReferenceType.Culture);
                    lock (State)
                        wheat["dateMaj"] = DateTime.Now.AddSeconds(1).ToString("s");
                    await AppSession.LogIn();
                    Assert.False(Resolve<IPreferencesHelper>().Sync);
                    var database = Resolve<IDatabaseService>();
                    for (var i = 0; i < 100 && await database.GetReferencesLastUpdateDate(ReferenceType.Culture) <= loaded; i++)
                        await Task.Delay(100);
                    Assert.True(await database.GetReferencesLastUpdateDate(ReferenceType.Culture) > loaded);
                }
                finally
                {
                    lock (State)
                        wheat["dateMaj"] = dated;
                }
            }, 120);
        }

        [Theory]
        [InlineData("jdupont", "faux", "Identifiant ou mot de passe invalide.")]
        [InlineData("jdupont", "", "L'identifiant et le mot de passe sont obligatoires.")]
        public void WrongOrMissingCredentialsAreRefused(string login, string password, string message)
        {
            AppSession.Run(async () =>
            {
                await Submit(login, password);

                Shown(message);
                Assert.IsType<AuthenticationPage>(AppSession.CurrentPage);
                await ClosePopups();
            });
        }

        [Theory]
        [InlineData("1.2.0", "1.2.0", "Une mise à jour de l’application est nécessaire.")]
        [InlineData("1.0.0", "1.1.0", "Une nouvelle version de l’application est disponible.")]
        public void UpdateCheckBlocksWhenMandatoryAndAsksWhenOptional(string minimum, string latest, string message)
        {
            var versions = State.Data["versions"];
            versions["minimum"] = minimum;
            versions["derniere"] = latest;
            try
            {
                AppSession.Run(async () =>
                {
                    DeviceRecorder.Clear();
                    await Submit("jdupont", "Ble2026!");

                    Shown(message);
                    if (minimum == latest)
                    {
                        Assert.Contains(DeviceRecorder.Requests, x => x.Kind == "Browser" && x.Details.Contains("play.google.com"));
                        Assert.IsType<AuthenticationPage>(AppSession.CurrentPage);
                        await ClosePopups();
                    }
                    else
                    {
                        var confirm = (ConfirmDialog)PopupNavigation.Instance.PopupStack.Single();
                        Tap(confirm.FindByName<Button>("RefuseButton"));
                        await AppSession.Until(() => Tabs() != null, 60);
                        Assert.DoesNotContain(DeviceRecorder.Requests, x => x.Kind == "Browser");
                    }
                }, 120);
            }
            finally
            {
                versions["minimum"] = "1.0.0";
                versions["derniere"] = "1.0.0";
            }
        }
    }
}
