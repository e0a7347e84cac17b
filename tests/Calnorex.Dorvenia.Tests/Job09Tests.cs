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
    /// Issue 9, jobs J2–J7: log in, biometric login, login recovery, QR environment switch, e-mail
    /// logs, sync; and the rules they rest on.
    /// </summary>
    [Collection("App")]
    public class Job09Tests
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
        public void J2_LogInStoresTheUserItsRightsAndTokensThenShowsTheTabs()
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

        [Fact]
        public void J4_PasswordRecoveryTakesTheLogin()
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

        [Theory]
        [InlineData("jdupont", "faux", "Identifiant ou mot de passe invalide.")]
        [InlineData("jdupont", "", "L'identifiant et le mot de passe sont obligatoires.")]
        [InlineData("", "Ble2026!", "L'identifiant et le mot de passe sont obligatoires.")]
        public void J2_WrongOrMissingCredentialsAreRefused(string login, string password, string message)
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
        public void J2_UpdateCheckBlocksWhenMandatoryAndAsksWhenOptional(string minimum, string latest, string message)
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
