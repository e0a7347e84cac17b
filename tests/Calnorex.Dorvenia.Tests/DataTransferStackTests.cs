using System;
using System.Linq;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Calnorex.ApiServer;
using Calnorex.Dorvenia.Commons.Enums;
using Calnorex.Dorvenia.Model.Entities;
using Calnorex.Dorvenia.Repositories.Interfaces;
using Calnorex.Dorvenia.Services.Interfaces;
using Plugin.LocalNotification;
using Prism.Ioc;
using Xunit;

namespace Calnorex.Dorvenia.Tests
{
    /// <summary>
    /// The data-transfer stack sends deferred offer confirmations.
    /// </summary>
    [Collection("App")]
    public class DataTransferStackTests
    {
        private const string Ok = "Votre souscription a bien été enregistrée.";

        /// <summary>
        /// Items left waiting by an earlier session are sent when the app starts again: by stack
        /// date, then by priority; each one is notified with the server's text and leaves the stack.
        /// </summary>
        [Fact]
        public void WaitingItemsAreSentAtLaunchByDateThenPriority()
        {
            Restoring(() => AppSession.Run(async () =>
            {
                var app = await AppSession.LogIn();
                var stack = app.Container.Resolve<IDataTransferStackItemRepository>();
                var date = DateTime.Now.AddMinutes(-5);
                await stack.InsertItemAsync(Item(150, 0, date.AddMinutes(1)));
                await stack.InsertItemAsync(Item(100, 0, date, DataSyncRequestPriority.Low));
                await stack.InsertItemAsync(Item(200, 0, date));
                var sent = State.Subscriptions.Count;
                var shown = MenuAndSettingsTests.Shown();

                await AppSession.LogIn();
                await Emptied(stack, 20);
                Assert.Equal(new[] { 200, 100, 150 }, State.Subscriptions.Skip(sent).Select(x => (int)x["quantite"]));
                Assert.Equal(new[] { Ok, Ok, Ok }, shown);
            }));
        }

        /// <summary>
        /// An item that failed nine times is sent again; failing a tenth time it is dropped and
        /// notified with its KO text, while the next item in the stack still goes.
        /// </summary>
        [Fact]
        public void FailedItemIsRetriedThenDroppedAtTheErrorLimit()
        {
            Restoring(() => AppSession.Run(async () =>
            {
                var app = await AppSession.LogIn();
                var stack = app.Container.Resolve<IDataTransferStackItemRepository>();
                var service = app.Container.Resolve<IDataTransferStackService>();
                var sent = State.Subscriptions.Count;
                var shown = MenuAndSettingsTests.Shown();
                State.FailNextPut = true;
                await stack.InsertItemAsync(Item(120, 9, DateTime.Now.AddMinutes(-1)));
                await service.AddDataTransferStackItemEntity(Item(130, 0, DateTime.Now));

                await Emptied(stack, 60);
                Assert.Equal(new[] { 130 }, State.Subscriptions.Skip(sent).Select(x => (int)x["quantite"]));
                Assert.Equal(new[] { Ok, "Souscription non envoyée" }, shown);
            }, 120));
        }

        /// <summary>
        /// Waits until the stack holds no item.
        /// </summary>
        private static async Task Emptied(IDataTransferStackItemRepository stack, int seconds)
        {
            var end = DateTime.Now.AddSeconds(seconds);
            while ((await stack.GetItemsAsync(null)).Any())
            {
                Assert.True(DateTime.Now < end, "The stack still holds items.");
                await Task.Delay(50);
            }
        }

        private static ApiState State => ApiServerHost.StateOf(AppSession.Server);

        /// <summary>
        /// An offer confirmation queued as RequestService.GetOfferStackEntity builds it, with its
        /// stack date, priority and past failures.
        /// </summary>
        private static DataTransferStackItemEntity Item(int quantity, int errors, DateTime stacked, DataSyncRequestPriority priority = DataSyncRequestPriority.High)
        {
            var json = "{\"idSociete\":101,\"id\":1001,\"idType\":1,\"quantite\":" + quantity + ",\"isValidation\":true,\"idAction\":1,"
                + "\"prix\":[{\"idPrix\":1,\"valeurPrixBase\":220}],\"proprietes\":[{\"idPropriete\":51,\"valeur\":\"2027-07-15 00:00:00\"}],"
                + "\"checkboxConfirmation\":[{\"key\":\"cgv\",\"checked\":true}]}";
            return new DataTransferStackItemEntity(DataSyncHttpMethod.Put, "42/api/Offres", json, "appels différées", "Souscription envoyée", "Souscription non envoyée")
            {
                StackedDate = stacked,
                Priority = priority,
                ErrorCount = errors,
                State = errors > 0 ? DataSyncState.Error : DataSyncState.AwaitingForSynchronization,
            };
        }

        /// <summary>
        /// Puts back the server's contracts and documents that the subscriptions add.
        /// </summary>
        private static void Restoring(Action run)
        {
            var contracts = State.Data["contrats"].ToJsonString();
            var documents = State.Data["documents"].ToJsonString();
            try
            {
                run();
            }
            finally
            {
                lock (State)
                {
                    State.FailNextPut = false;
                    State.Data["contrats"] = JsonNode.Parse(contracts);
                    State.Data["documents"] = JsonNode.Parse(documents);
                }
            }
        }
    }
}
