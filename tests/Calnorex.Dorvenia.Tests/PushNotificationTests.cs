using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using Calnorex.ApiServer;
using Calnorex.Dorvenia.Helpers.Interfaces;
using Calnorex.Dorvenia.Model.CustomObjects;
using Calnorex.Dorvenia.Repositories.Interfaces;
using Calnorex.Dorvenia.Services.Interfaces;
using Microsoft.AppCenter.Analytics;
using Prism.Ioc;
using Xunit;

namespace Calnorex.Dorvenia.Tests
{
    /// <summary>
    /// A push notification handed on as the platform's push receiver would.
    /// </summary>
    [Collection("App")]
    public class PushNotificationTests
    {
        /// <summary>
        /// Normal only shows it; silent stores it and loads the named data; mix does both. The
        /// stored notification is deleted once its data is loaded.
        /// </summary>
        [Fact]
        public void PushIsShownOrStoredThenItsNamedDataLoaded()
        {
            var state = ApiServerHost.StateOf(AppSession.Server);
            var contracts = state.Data["contrats"].ToJsonString();
            try
            {
                AppSession.Run(async () =>
                {
                    var app = await AppSession.LogIn();
                    // The home's own loads end before the push arrives (they share the SQLite tables).
                    var tabs = (Xamarin.Forms.TabbedPage)((Xamarin.Forms.NavigationPage)app.MainPage).RootPage;
                    await AppSession.Until(() => tabs.Children.All(x => !((ViewModels.ViewModelBase)x.BindingContext).IsBusy));
                    var notifications = app.Container.Resolve<INotificationService>();
                    var database = app.Container.Resolve<IDatabaseService>();
                    var shown = MenuAndSettingsTests.Shown();
                    var tracked = Analytics.TrackedEvents.Count;
                    Assert.DoesNotContain(2091L, (await database.GetContracts(2026)).Select(x => (long)x.CalnorexId));

                    AddContract(state, 2091);
                    await notifications.OnNotificationReceived(new NotificationResult("Nouveau contrat", "Votre contrat est disponible."));
                    Assert.DoesNotContain(2091L, (await database.GetContracts(2026)).Select(x => (long)x.CalnorexId));

                    await notifications.OnNotificationReceived(new NotificationResult(Data("contrats")));
                    Assert.Contains(2091L, (await database.GetContracts(2026)).Select(x => (long)x.CalnorexId));

                    AddContract(state, 2092);
                    await notifications.OnNotificationReceived(new NotificationResult("Contrats", "Mise à jour de vos contrats.", Data("contrats,actus")));
                    Assert.Contains(2092L, (await database.GetContracts(2026)).Select(x => (long)x.CalnorexId));

                    Assert.Null(await database.GetNotifications());
                    Assert.Equal(new[] { "Votre contrat est disponible.", "Mise à jour de vos contrats." }, shown);
                    Assert.Equal(new[] { "Classique", "Silencieuse", "Mix" }, Analytics.TrackedEvents.Skip(tracked).Where(x => x.Properties.ContainsKey("NOTIFICATIONS")).Select(x => x.Properties["NOTIFICATIONS"]));

                    // Logged out, a silent push is only stored; the next login loads its data.
                    AddContract(state, 2093);
                    app.Container.Resolve<IPreferencesHelper>().DeleteToken();
                    await notifications.OnNotificationReceived(new NotificationResult(Data("contrats")));
                    Assert.NotNull(await database.GetNotifications());
                    Assert.DoesNotContain(2093L, (await database.GetContracts(2026)).Select(x => (long)x.CalnorexId));
                    database = (await AppSession.LogIn()).Container.Resolve<IDatabaseService>();
                    Assert.Null(await database.GetNotifications());
                    Assert.Contains(2093L, (await database.GetContracts(2026)).Select(x => (long)x.CalnorexId));
                }, 120);
            }
            finally
            {
                lock (state)
                    state.Data["contrats"] = JsonNode.Parse(contracts);
            }
        }

        /// <summary>
        /// The data a push carries: the data types to load, the harvest year and the user.
        /// </summary>
        private static Dictionary<string, string> Data(string types)
            => new Dictionary<string, string> { ["maj"] = types, ["recolte"] = "2026", ["idUtilisateur"] = "1" };

        /// <summary>
        /// A new contract on the server for company 101, updated after the previous one.
        /// </summary>
        private static void AddContract(ApiState state, long id)
        {
            lock (state)
            {
                var contract = state.Data["contrats"].AsArray().First(x => (long)x["item"]["id"] == 2001).DeepClone();
                contract["item"]["id"] = id;
                contract["item"]["dateMaj"] = DateTime.Now.AddMinutes(id - 2090).ToString("yyyy-MM-ddTHH:mm:ss");
                state.Data["contrats"].AsArray().Add(contract);
            }
        }
    }
}
