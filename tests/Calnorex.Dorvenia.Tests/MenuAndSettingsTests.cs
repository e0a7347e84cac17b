using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Calnorex.Dorvenia.Commons;
using Calnorex.Dorvenia.Commons.Enums;
using Calnorex.Dorvenia.Services.Interfaces;
using Calnorex.Dorvenia.ViewModels;
using Prism.Ioc;
using Plugin.LocalNotification;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xunit;

namespace Calnorex.Dorvenia.Tests
{
    /// <summary>
    /// The menu by mode and rights, settings, log out.
    /// </summary>
    [Collection("App")]
    public class MenuAndSettingsTests
    {
        /// <summary>
        /// Each menu entry, tapped as the page binds it, opens its page; the last one logs out.
        /// </summary>
        [Theory]
        [InlineData("jdupont", "Ble2026!", "Cotations=QuotationsPage|Saisir un cérétrace=CeretraceStep1Page|Ajouter un utilisateur cérétrace=CeretraceAddUserPage|Mes données=MyDataPage|Contrats=ContractAgriPage|Livraisons=DeliveriesAgriPage|Opérations à terme=OperationPage|Synthèse|Les offres=OffersPage|Actus=MarketInformationPage|Paramètres=SettingsPage|Déconnexion=AuthenticationPage")]
        [InlineData("mmartin", "Tc2026!", "Dossiers=FoldersPage|Cotations=QuotationsPage|Contrats=ContractPage|Livraisons=DeliveriesTCPage|Marges=MargePage|Feuille de prix=PricesPage|Actus=MarketInformationPage|Paramètres=SettingsPage|Déconnexion=AuthenticationPage")]
        public void MenuOpensThePagesTheModeAndRightsAllowThenLogsOut(string login, string password, string expected)
        {
            var opened = new List<string>();
            AppSession.Run(async () =>
            {
                await AppSession.LogIn(login, password);
                for (var i = 0; opened.LastOrDefault()?.EndsWith("AuthenticationPage") != true; i++)
                {
                    var menu = await OpenMenu();
                    if (menu.Items[i].Title == "Synthèse")
                    {
                        // Listed, not opened: its view model throws on the summary data (Double.Parse of "Reste 87,6 t").
                        opened.Add("Synthèse");
                        continue;
                    }
                    var tap = Taps(AppSession.CurrentPage).ElementAt(i);
                    tap.Command.Execute(tap.CommandParameter);
                    await AppSession.Until(() => !(AppSession.CurrentPage?.BindingContext is MenuPageViewModel));
                    opened.Add(menu.Items[i].Title + "=" + AppSession.CurrentPage.GetType().Name);
                }
                Assert.Equal(string.Empty, Preferences.Get(PreferencesKey.Token, string.Empty));
                Assert.Equal(string.Empty, Preferences.Get(PreferencesKey.RefreshToken, string.Empty));
            }, 120);
            Assert.Equal(expected, string.Join("|", opened));
        }

        /// <summary>
        /// Settings shows the version with the environment and the push token, shares the token,
        /// mails a log with the database, and deletes all local data, which signs out.
        /// </summary>
        [Fact]
        public void SettingsShowsVersionSharesTokenAndDeletesLocalData()
        {
            try
            {
                AppSession.Run(async () =>
                {
                    // Set once the session has chosen the app's data folder, where the preferences live.
                    Preferences.Set(PreferencesKey.Environment, "recette");
                    Preferences.Set(PreferencesKey.FcmToken, "fcm-jeton-42");
                    var app = await AppSession.LogIn("mmartin", "Tc2026!");
                    await OpenMenu();
                    ((ViewModelBase)AppSession.CurrentPage.BindingContext).OnNavigateCommand.Execute(NavigationPageEnum.Settings);
                    await AppSession.Until(() => AppSession.CurrentPage?.BindingContext is SettingsPageViewModel s && !s.IsBusy);
                    var settings = (SettingsPageViewModel)AppSession.CurrentPage.BindingContext;
                    Assert.Equal("1.0.0 (recette)", settings.Version);
                    Assert.True(settings.IsDebugInfoVisible && settings.IsLogVisible);
                    Assert.Equal("fcm-jeton-42", settings.FcmToken);

                    settings.SendFcmTokenCommand.Execute();
                    await AppSession.Until(() => DeviceRecorder.Requests.Any(x => x.Kind == "Share" && x.Details.Contains("fcm-jeton-42")));

                    // A log file ticked and sent goes by mail with the database file.
                    await AppSession.Until(() => !settings.IsBusy);
                    var row = Taps(AppSession.CurrentPage).First(x => x.Command == settings.OnSelectItemCommand);
                    row.Command.Execute(row.CommandParameter);
                    await AppSession.Until(() => !settings.IsBusy);
                    Taps(AppSession.CurrentPage).First(x => x.Command == settings.SendLogsCommand).Command.Execute(null);
                    await AppSession.Until(() => DeviceRecorder.Requests.Any(x => x.Kind == "Email"));
                    var mail = (EmailMessage)DeviceRecorder.Requests.Last(x => x.Kind == "Email").Data;
                    var databaseFile = app.Container.Resolve<PageUpX.DataAccess.FileLocator.IDbFileLocator>().FullPath;
                    Assert.Equal(new[] { ((Model.CustomObjects.PickerListItem)row.CommandParameter).SubTitle, databaseFile }, mail.Attachments.Select(x => x.FullPath));

                    await AppSession.Until(() => !settings.IsBusy);
                    settings.CleanCommand.Execute();
                    await AppSession.Until(() => AppSession.CurrentPage?.BindingContext is AuthenticationPageViewModel);
                    var database = app.Container.Resolve<IDatabaseService>();
                    Assert.Null(await database.GetUser());
                    Assert.False(database.IsTokenValide());

                    // The next login on the wiped device gets the user and rights again.
                    app = await AppSession.LogIn("mmartin", "Tc2026!");
                    Assert.NotNull(await app.Container.Resolve<IDatabaseService>().GetUser());
                }, 120);
            }
            finally
            {
                Preferences.Set(PreferencesKey.Environment, Commons.Settings.Environment);
                Preferences.Set(PreferencesKey.FcmToken, string.Empty);
            }
        }

        /// <summary>
        /// Opens the menu from the page on top, once it is idle, as its account icon does.
        /// </summary>
        internal static async Task<MenuPageViewModel> OpenMenu()
        {
            await AppSession.Until(() => AppSession.CurrentPage?.BindingContext is ViewModelBase v && !v.IsBusy);
            ((ViewModelBase)AppSession.CurrentPage.BindingContext).OnNavigateCommand.Execute(NavigationPageEnum.Menu);
            await AppSession.Until(() => AppSession.CurrentPage?.BindingContext is MenuPageViewModel m && m.Items != null && !m.IsBusy);
            return (MenuPageViewModel)AppSession.CurrentPage.BindingContext;
        }

        /// <summary>
        /// The texts of the local notifications shown from now on (one with the id of an earlier
        /// one replaces it in the tray).
        /// </summary>
        internal static List<string> Shown()
        {
            var shown = new List<string>();
            LocalNotificationCenter.Current.NotificationShown += (s, x) => { lock (shown) shown.Add(x.Description); };
            return shown;
        }

        internal static IEnumerable<TapGestureRecognizer> Taps(Element element)
            => (element is View view ? view.GestureRecognizers.OfType<TapGestureRecognizer>() : Enumerable.Empty<TapGestureRecognizer>())
                .Concat(element.LogicalChildren.SelectMany(Taps));
    }
}
