using System;
using System.Linq;
using System.Threading.Tasks;
using Calnorex.Dorvenia.Commons.Enums;
using Calnorex.Dorvenia.ViewModels;
using Calnorex.ApiServer;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xunit;
using Xunit.Abstractions;

namespace Calnorex.Dorvenia.Tests
{
    /// <summary>
    /// Cérétrace step 1 and 2, add a Cérétrace user.
    /// </summary>
    [Collection("App")]
    public class CeretraceTests
    {
        private readonly ITestOutputHelper _out;

        public CeretraceTests(ITestOutputHelper output)
        {
            _out = output;
        }

        /// <summary>
        /// Opens the menu from the current page and taps the entry titled <paramref name="title"/>.
        /// </summary>
        private static async Task FromMenu(string title)
        {
            ((ViewModelBase)AppSession.CurrentPage.BindingContext).OnNavigateCommand.Execute(NavigationPageEnum.Menu);
            await AppSession.Until(() => (AppSession.CurrentPage.BindingContext as MenuPageViewModel)?.Items != null);
            var menu = (MenuPageViewModel)AppSession.CurrentPage.BindingContext;
            menu.OnNavigateCommand.Execute(menu.Items.First(x => x.Title == title).Target);
        }

        /// <summary>
        /// Waits for a popup of type <typeparamref name="T"/> and clicks its button showing <paramref name="text"/>.
        /// </summary>
        private static async Task<T> Click<T>(string text) where T : Rg.Plugins.Popup.Pages.PopupPage
        {
            await AppSession.Until(() => PopupNavigation.Instance.PopupStack.LastOrDefault() is T);
            var popup = (T)PopupNavigation.Instance.PopupStack.Last();
            ((IButtonController)AppSession.Descendants(popup).OfType<Button>().First(x => x.Text == text)).SendClicked();
            await AppSession.Until(() => !PopupNavigation.Instance.PopupStack.Contains(popup));
            return popup;
        }

        /// <summary>
        /// Waits for the picker list, ticks the entry showing <paramref name="text"/> and validates.
        /// </summary>
        private static async Task Pick(string text)
        {
            await AppSession.Until(() => PopupNavigation.Instance.PopupStack.LastOrDefault() is Views.Dialogs.PickerListDialog);
            var list = PopupNavigation.Instance.PopupStack.Last().FindByName<CollectionView>("list");
            ((System.Collections.Generic.IEnumerable<Model.CustomObjects.PickerListItem>)list.ItemsSource).First(x => x.Text == text).IsSelected = true;
            await Click<Views.Dialogs.PickerListDialog>("Valider");
        }

        /// <summary>
        /// Waits for the single-choice picker list and taps the row showing <paramref name="text"/>,
        /// which closes the list.
        /// </summary>
        private static async Task Tap(string text)
        {
            await AppSession.Until(() => PopupNavigation.Instance.PopupStack.LastOrDefault() is Views.Dialogs.PickerListDialog);
            var dialog = PopupNavigation.Instance.PopupStack.Last();
            var list = dialog.FindByName<CollectionView>("list");
            var row = (View)list.ItemTemplate.CreateContent();
            row.BindingContext = ((System.Collections.Generic.IEnumerable<Model.CustomObjects.PickerListItem>)list.ItemsSource).First(x => x.Text == text);
            var grid = AppSession.Descendants(row).OfType<Grid>().First(x => x.GestureRecognizers.Any());
            grid.GestureRecognizers.OfType<TapGestureRecognizer>().First().SendTapped(grid);
            await AppSession.Until(() => !PopupNavigation.Instance.PopupStack.Contains(dialog));
        }

        /// <summary>
        /// Opens step 1 from the menu and closes the server's dialog.
        /// </summary>
        private static async Task<CeretraceStep1ViewModel> OpenStep1()
        {
            await FromMenu("Saisir un cérétrace");
            await AppSession.Until(() => AppSession.CurrentPage.BindingContext is CeretraceStep1ViewModel);
            var step1 = (CeretraceStep1ViewModel)AppSession.CurrentPage.BindingContext;
            await Click<Views.Dialogs.CeretraceDialog>("OK");
            await AppSession.Until(() => step1.IsLoadingFinished && !step1.IsBusy);
            return step1;
        }

        /// <summary>
        /// Step 2: the weight and the site.
        /// </summary>
        private static async Task FillStep2(CeretraceStep2ViewModel step2)
        {
            // The page enables the finish once the second part fits on screen or is scrolled to its end.
            await AppSession.Until(() => !step2.IsBusy && step2.CanValidate);
            Field(step2, "poids").EntryValue = "25";
            step2.OpenPickerCommand.Execute(new object[] { Field(step2, "site"), step2.Elements, null, step2 });
            await Pick("Silo de Chartres");
            await AppSession.Until(() => !step2.IsBusy);
        }

        private static Model.EntityWrappers.FormViewWrapper Field(ViewModels.Base.ViewModelCeretraceBase vm, string id)
            => vm.Elements.First(x => x.Id.ToString() == id);

        /// <summary>
        /// Opens the add-user form from the menu and fills the user's names and e-mail.
        /// </summary>
        private static async Task<CeretraceAddUserViewModel> OpenUserForm(string mail)
        {
            await FromMenu("Ajouter un utilisateur cérétrace");
            await AppSession.Until(() => AppSession.CurrentPage.BindingContext is CeretraceAddUserViewModel vm && vm.FormItems?.Any() == true && !vm.IsBusy);
            var form = (CeretraceAddUserViewModel)AppSession.CurrentPage.BindingContext;
            foreach (var (id, value) in new[] { ("nom", "Martin"), ("prenom", "Paul"), ("email", mail) })
            {
                form.FormItems.First(x => x.Id.ToString() == id).EntryValue = value;
            }
            return form;
        }

        /// <summary>
        /// Validates the add-user form and answers the re-authentication sheet with
        /// <paramref name="password"/>, or with the fingerprint when it is null.
        /// </summary>
        private static async Task Authenticate(CeretraceAddUserViewModel form, string password)
        {
            form.OnValidateCommand.Execute();
            await AppSession.Until(() => PopupNavigation.Instance.PopupStack.LastOrDefault() is Views.Dialogs.AuthenticationBottomSheetDialog);
            var sheet = PopupNavigation.Instance.PopupStack.Last();
            sheet.FindByName<Entry>("EntryPassword").Text = password;
            var target = password == null ? sheet.FindByName<View>("ImageFingerprint") : AppSession.Descendants(sheet).OfType<Views.CustomViews.ButtonView>().First();
            target.GestureRecognizers.OfType<TapGestureRecognizer>().First().SendTapped(target);
        }

        /// <summary>
        /// Step 1 from the menu (culture picked, its varieties shown, a parcel added), an
        /// empty required field refused, step 2 after the scroll, stored by the server.
        /// </summary>
        [Fact]
        public void CeretraceStepsAreFilledAndStoredByTheServer()
        {
            AppSession.Run(async () =>
            {
                var app = await AppSession.LogIn();
                var step1 = await OpenStep1();
                Assert.Contains(AppSession.Printed, x => x.StartsWith("[popup] CeretraceDialog: Informations : | Récolte 2026"));

                step1.OnValidateCommand.Execute("false");
                await Click<Dialogs.ErrorDialog>("Ok");
                Assert.True(Field(step1, "culture").IsMissing);
                Assert.True(Field(step1, "parcelle").IsMissing);

                step1.OpenPickerCommand.Execute(new object[] { Field(step1, "culture"), step1.Elements, null, step1 });
                await Pick("Blé tendre");
                await AppSession.Until(() => !step1.IsBusy && Field(step1, "variete").Items.Any(x => x.IsDisabled));
                Assert.Equal(new[] { "Chevignon" }, Field(step1, "variete").Items.Where(x => x.IsSelected).Select(x => x.Title));
                Assert.Equal(new[] { "DK Exstar" }, Field(step1, "variete").Items.Where(x => x.IsDisabled).Select(x => x.Title));

                step1.OnAddParcelleCommand.Execute(Field(step1, "parcelle"));
                await AppSession.Until(() => PopupNavigation.Instance.PopupStack.LastOrDefault() is Dialogs.ParcelleDialog);
                var dialog = PopupNavigation.Instance.PopupStack.Last();
                dialog.FindByName<Entry>("ParcelleEntry").Text = "Le Clos Neuf";
                var tap = AppSession.Descendants(dialog).OfType<View>().SelectMany(v => v.GestureRecognizers.OfType<TapGestureRecognizer>().Select(g => (v, g))).First();
                tap.g.SendTapped(tap.v);
                await Pick("Chartres");
                await Click<Dialogs.ParcelleDialog>("Valider");
                await AppSession.Until(() => !step1.IsBusy);
                Assert.Contains(Field(step1, "parcelle").Items, x => x.Title == "Le Clos Neuf" && x.IsSelected);

                Field(step1, "dateRecolte").Date = new DateTime(2026, 7, 10);
                step1.OnValidateCommand.Execute("false");
                await AppSession.Until(() => AppSession.CurrentPage.BindingContext is CeretraceStep2ViewModel step && step.Elements != null, 30);
                var step2 = (CeretraceStep2ViewModel)AppSession.CurrentPage.BindingContext;
                Assert.Equal(new[] { "poids", "site", "commentaire" }, step2.Elements.Select(x => x.Id.ToString()));
                var server = ApiServerHost.StateOf(AppSession.Server);
                var sent = server.CeretraceForms.Count;
                await FillStep2(step2);
                // A weight over the field's maximum is refused by the server, the field named.
                Field(step2, "poids").EntryValue = "75";
                step2.OnValidateCommand.Execute("false");
                await Click<Views.Dialogs.CeretraceDialog>("OK");
                Assert.Contains(AppSession.Printed, x => x.StartsWith("[popup] CeretraceDialog:") && x.Contains("Le champ « Poids livré (t) » doit être entre 0 et 60."));
                await AppSession.Until(() => !step2.IsBusy);
                Assert.Equal(sent, server.CeretraceForms.Count);
                Field(step2, "poids").EntryValue = "25";
                step2.OnValidateCommand.Execute("false");
                await Click<Views.Dialogs.CeretraceDialog>("OK");
                await AppSession.Until(() => AppSession.CurrentPage.BindingContext is MenuPageViewModel, 30);

                Assert.Equal(sent + 1, server.CeretraceForms.Count);
                var form = server.CeretraceForms.Last()["proprietes"].AsArray().ToDictionary(x => (string)x["idPropriete"], x => x.ToJsonString());
                Assert.Equal("{\"idPropriete\":\"culture\",\"valeur\":null,\"choix\":[{\"idChoix\":1,\"valeur\":\"Bl\\u00E9 tendre\"}]}", form["culture"]);
                Assert.Contains("\"idChoix\":201", form["variete"]);
                Assert.Contains("\"valeur\":\"2026-07-10 00:00:00\"", form["dateRecolte"]);
                Assert.Contains("\"valeur\":\"25\"", form["poids"]);
                Assert.Contains(AppSession.Printed, x => x.StartsWith("[popup] CeretraceDialog: Informations : | Votre bon de livraison n°"));
                var parcels = app.Container.Resolve<Repositories.Interfaces.IReferenceAgriParcelleRepository>();
                Assert.Contains(await parcels.GetItemsAsync(), x => x.FirstLabel == "Le Clos Neuf" && x.HarvestYear == 2026);
            }, 120);
        }

        /// <summary>
        /// Deferred: step 2's finish failing on the server's side keeps the form, tells it will
        /// be sent later and queues it on the data-transfer stack, which sends it and notifies the
        /// server's message.
        /// </summary>
        [Fact]
        public void CeretraceStep2IsQueuedWhenTheSendFails()
        {
            AppSession.Run(async () =>
            {
                await AppSession.LogIn();
                var server = ApiServerHost.StateOf(AppSession.Server);
                var step1 = await OpenStep1();
                foreach (var (id, text) in new[] { ("culture", "Blé tendre"), ("parcelle", "Le Bois Joli") })
                {
                    step1.OpenPickerCommand.Execute(new object[] { Field(step1, id), step1.Elements, null, step1 });
                    await Pick(text);
                    await AppSession.Until(() => !step1.IsBusy);
                }
                // The harvest date kept as shown: today.
                Assert.Equal(DateTime.Today, Field(step1, "dateRecolte").Date);
                step1.OnValidateCommand.Execute("false");
                await AppSession.Until(() => AppSession.CurrentPage.BindingContext is CeretraceStep2ViewModel step && step.Elements != null, 30);
                var step2 = (CeretraceStep2ViewModel)AppSession.CurrentPage.BindingContext;
                await FillStep2(step2);
                var sent = server.CeretraceForms.Count;
                var shown = MenuAndSettingsTests.Shown();
                try
                {
                    server.FailNextPut = true;
                    step2.OnValidateCommand.Execute("false");
                    await Click<Dialogs.ErrorDialog>("Ok");
                    Assert.Contains(AppSession.Printed, x => x.Contains("Votre formulaire a bien été pris en compte et sera envoyé ultérieurement."));
                    await AppSession.Until(() => server.CeretraceForms.Count == sent + 1, 30);
                    await AppSession.Until(() => shown.Count == 1);
                    Assert.Equal($"Votre bon de livraison n°{sent + 1} (récolte 2026) a bien été enregistré.", shown[0]);
                    Assert.Contains("\"idChoix\":302", server.CeretraceForms.Last().ToJsonString());
                    Assert.Contains($"\"valeur\":\"{DateTime.Today:yyyy-MM-dd} 00:00:00\"", server.CeretraceForms.Last().ToJsonString());
                    await AppSession.Until(() => AppSession.CurrentPage.BindingContext is MenuPageViewModel, 30);
                }
                finally
                {
                    server.FailNextPut = false;
                }
            }, 120);
        }

        /// <summary>
        /// The menu entry and step 1's add-user command reach the add-user form, which loads
        /// the server's fields.
        /// </summary>
        [Fact]
        public void CeretraceUserFormIsReachedFromTheMenuAndStep1()
        {
            AppSession.Run(async () =>
            {
                await AppSession.LogIn();
                await FromMenu("Ajouter un utilisateur cérétrace");
                await AppSession.Until(() => (AppSession.CurrentPage.BindingContext as CeretraceAddUserViewModel)?.FormItems?.Any() == true);
                ((CeretraceAddUserViewModel)AppSession.CurrentPage.BindingContext).OnCancelCommand.Execute();
                await AppSession.Until(() => AppSession.CurrentPage.BindingContext is MenuPageViewModel);

                var step1 = await OpenStep1();
                Assert.True(step1.IsAddUserVisible);
                step1.AddUserCommand.Execute();
                await AppSession.Until(() => (AppSession.CurrentPage.BindingContext as CeretraceAddUserViewModel)?.FormItems?.Any() == true && !((ViewModelBase)AppSession.CurrentPage.BindingContext).IsBusy);
                var form = (CeretraceAddUserViewModel)AppSession.CurrentPage.BindingContext;
                Assert.Equal(new[] { "nom", "prenom", "email", "role" }, form.FormItems.Select(x => x.Id.ToString()));
            }, 120);
        }

        /// <summary>
        /// Send: the role picker starts on the server's default and lists its choices; a wrong
        /// password is refused, the right one sends the user, stored by the server; with the
        /// fingerprint and a failed send, the user is queued and then sent from the stack.
        /// </summary>
        [Fact]
        public void CeretraceUserIsSentAfterReauthenticationOrQueued()
        {
            AppSession.Run(async () =>
            {
                await AppSession.LogIn();
                var server = ApiServerHost.StateOf(AppSession.Server);
                var sent = server.CeretraceUsers.Count;
                var form = await OpenUserForm("paul.martin@ferme-dupont.fr");
                var role = form.FormItems.First(x => x.Id.ToString() == "role");
                Assert.Equal(new[] { "Chauffeur" }, role.Items.Where(x => x.IsSelected).Select(x => x.Title));
                form.OpenPickerCommand.Execute(new object[] { role });
                await Tap("Salarié");
                await AppSession.Until(() => !form.IsBusy);

                await Authenticate(form, "mauvais");
                await Click<Dialogs.ErrorDialog>("Ok");
                Assert.Contains(AppSession.Printed, x => x.Contains("Le mot de passe est incorrect."));
                await AppSession.Until(() => !form.IsBusy);
                await Authenticate(form, "Ble2026!");
                await Click<Dialogs.ErrorDialog>("Ok");
                await AppSession.Until(() => AppSession.CurrentPage.BindingContext is MenuPageViewModel);
                Assert.Equal(sent + 1, server.CeretraceUsers.Count);
                Assert.Contains(AppSession.Printed, x => x.Contains("L'utilisateur Cérétrace Martin Paul a bien été ajouté."));
                var body = server.CeretraceUsers.Last()["proprietes"].AsArray().ToDictionary(x => (string)x["idPropriete"], x => x.ToJsonString());
                Assert.Contains("\"valeur\":\"paul.martin@ferme-dupont.fr\"", body["email"]);
                Assert.Equal("{\"idPropriete\":\"role\",\"valeur\":null,\"typeValeur\":null,\"choix\":[{\"idChoix\":2,\"valeur\":null}]}", body["role"]);

                try
                {
                    form = await OpenUserForm("luc.martin@ferme-dupont.fr");
                    Plugin.Fingerprint.SimulatedSensor.Available = true;
                    server.FailNextPut = true;
                    await Authenticate(form, null);
                    await Click<Dialogs.ErrorDialog>("Ok");
                    await AppSession.Until(() => server.CeretraceUsers.Count == sent + 2, 30);
                    Assert.Contains("luc.martin@ferme-dupont.fr", server.CeretraceUsers.Last().ToJsonString());
                    Assert.Same(form, AppSession.CurrentPage.BindingContext);
                }
                finally
                {
                    Plugin.Fingerprint.SimulatedSensor.Available = false;
                    server.FailNextPut = false;
                }
            }, 120);
        }

        /// <summary>
        /// Form rules: the add-user form refuses an empty required entry before asking for the
        /// password, flagging only that field; on step 1, another culture swaps which varieties its
        /// child associations enable and which one is preselected.
        /// </summary>
        [Fact]
        public void CeretraceFormRulesRequiredAndDependentFields()
        {
            AppSession.Run(async () =>
            {
                await AppSession.LogIn();
                var form = await OpenUserForm(string.Empty);
                form.OnValidateCommand.Execute();
                await Click<Dialogs.ErrorDialog>("Ok");
                Assert.Contains(AppSession.Printed, x => x.Contains("Veuillez compléter l’ensemble des champs obligatoires."));
                Assert.Equal(new[] { "email" }, form.FormItems.Where(x => x.IsMissing).Select(x => x.Id.ToString()));
                Assert.DoesNotContain(PopupNavigation.Instance.PopupStack, x => x is Views.Dialogs.AuthenticationBottomSheetDialog);
                form.OnCancelCommand.Execute();
                await AppSession.Until(() => AppSession.CurrentPage.BindingContext is MenuPageViewModel);

                var step1 = await OpenStep1();
                foreach (var (culture, variety) in new[] { ("Blé tendre", "Chevignon"), ("Colza", "DK Exstar") })
                {
                    step1.OpenPickerCommand.Execute(new object[] { Field(step1, "culture"), step1.Elements, null, step1 });
                    await Tap(culture);
                    await AppSession.Until(() => !step1.IsBusy && Field(step1, "variete").Items.Any(x => x.IsSelected && x.Title == variety));
                }
                var varieties = Field(step1, "variete").Items;
                Assert.Equal(new[] { "DK Exstar" }, varieties.Where(x => x.IsSelected).Select(x => x.Title));
                Assert.Equal(new[] { "Chevignon", "KWS Extase" }, varieties.Where(x => x.IsDisabled).Select(x => x.Title).OrderBy(x => x));
            }, 120);
        }
    }
}
