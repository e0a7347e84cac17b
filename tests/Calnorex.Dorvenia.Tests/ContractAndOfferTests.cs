using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Calnorex.Dorvenia.Commons.Enums;
using Calnorex.Dorvenia.ViewModels;
using Prism.Ioc;
using Rg.Plugins.Popup.Services;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xunit;

namespace Calnorex.Dorvenia.Tests
{
    /// <summary>
    /// Contracts, bottom sheet, contract PDF, offers, subscription, price objective removal.
    /// </summary>
    [Collection("App")]
    public class ContractAndOfferTests
    {
        [Fact]
        public void ContractsOfAYearByCultureSwitchExpandAndYear()
        {
            AppSession.Run(async () =>
            {
                await AppSession.LogIn();
                var vm = await OpenContracts();
                Assert.True(vm.DisplayDirection);
                Assert.Equal(new[] { "Blé tendre", "Colza" }, vm.Contracts.Select(x => x.Key.Title));
                Assert.All(vm.Contracts, x => Assert.True(x.Key.IsCollapsed && x.Count == 0));
                var ble = vm.Contracts[0];
                vm.OnSelectedItemCommand.Execute(ble);
                await AppSession.Until(() => ble.Count > 0);
                Assert.Contains(ble, x => x.Label == "Contrat n°2001");
                Assert.False(ble.Key.IsCollapsed);
                vm.IsBuy = true;
                await AppSession.Until(() => vm.Contracts.Count == 0 && !vm.IsBusy);
                vm.IsBuy = false;
                await AppSession.Until(() => vm.Contracts.Count == 2 && !vm.IsBusy);
                vm.Year = 2025;
                await AppSession.Until(() => vm.Contracts.Count == 1 && !vm.IsBusy);
                Assert.Equal("Orge d'hiver", vm.Contracts[0].Key.Title);
                // A contract with a single row-3 label is listed with that label.
                var orge = vm.Contracts[0];
                vm.OnSelectedItemCommand.Execute(orge);
                await AppSession.Until(() => orge.Count > 0);
                Assert.Contains(orge, x => x.Label == "Contrat n°2003" && x.Row3Column1 == "Livré 80 t");
                vm.Year = 2026;
                await AppSession.Until(() => vm.Contracts.Count == 2 && !vm.IsBusy);
                await PopupNavigation.Instance.PopAllAsync();
            }, 120);
        }

        [Fact]
        public void BottomSheetListsTheItemsActionsAndAsksForTheCompany()
        {
            AppSession.Run(async () =>
            {
                await AppSession.LogIn();
                var contracts = await OpenContracts();
                var item = contracts.Contracts.SelectMany(x => x).FirstOrDefault();
                contracts.OnSelectedItemCommand.Execute(contracts.Contracts[0]);
                await AppSession.Until(() => contracts.Contracts[0].Count > 0);
                contracts.ManageContractCommand.Execute(contracts.Contracts[0].First(x => x.Label == "Contrat n°2001"));
                var sheet = await Sheet();
                Assert.Equal(new[] { "Fixer un objectif de prix", "Voir le contrat", "Voir les livraisons" }, SheetItem(sheet).Actions.Select(x => x.Name));
                Assert.Equal("Objectif 235 €/t - 100 t", SheetItem(sheet).Objectifs.Single().Label);
                // A price objective on the contract: its form opens on the objective's price.
                Tap(sheet, x => Equals(x.CommandParameter, 2L));
                await AppSession.Until(() => AppSession.CurrentPage?.BindingContext is OfferSubscriptionViewModel vm && vm.Item != null && !vm.IsBusy);
                Assert.Equal("235", ((OfferSubscriptionViewModel)AppSession.CurrentPage.BindingContext).Item.Prices[0].FinalPrice);
                await AppSession.CurrentPage.Navigation.PopAsync();

                Tap(await TapOffer(await OpenOffers("Blé tendre"), 1001), x => Equals(x.CommandParameter, 1L));
                await AppSession.Until(() => PopupNavigation.Instance.PopupStack.LastOrDefault() is Views.Dialogs.PickerListDialog);
                var picker = PopupNavigation.Instance.PopupStack.Last();
                Assert.Contains("[popup] PickerListDialog: Sélectionner une exploitation", AppSession.Printed);
                Assert.Equal(new long?[] { 101, 102 }, Items<Model.CustomObjects.PickerListItem>(picker).Select(x => x.Id));
                TapItem(picker, Items<Model.CustomObjects.PickerListItem>(picker).Single(x => x.Id == 102));
                await AppSession.Until(() => AppSession.CurrentPage?.BindingContext is OfferSubscriptionViewModel vm && vm.Item != null && !vm.IsBusy);
                Assert.Equal("GAEC du Moulin", ((OfferSubscriptionViewModel)AppSession.CurrentPage.BindingContext).SubTitle);
                await PopupNavigation.Instance.PopAllAsync();
            }, 120);
        }

        [Fact]
        public void OffersOfAYearByCultureGroupedExpandCollapse()
        {
            AppSession.Run(async () =>
            {
                await AppSession.LogIn();
                var offers = await OpenOffers("Blé tendre");
                var tab = (OffersViewModel)((TabbedPage)((NavigationPage)Application.Current.MainPage).RootPage).CurrentPage.BindingContext;
                Assert.Equal(new[] { "Blé tendre", "Colza" }, tab.Cultures.Select(x => x.Title));
                Assert.True(tab.IsDirectionVisible);
                var group = offers.Offers.Single();
                // The header shows the group's title and count of offers; a tap on it opens the group, showing each offer's title, quantity and price, or closes it.
                for (var i = 0; i < 2; i++)
                {
                    Assert.Equal("Prix ferme|1" + (group.Key.IsCollapsed ? "" : "|Blé tendre - livraison juillet|10 à 500 t|227,00 €/t"), Shown(OfferViews()));
                    var collapsed = group.Key.IsCollapsed;
                    Tap(OfferViews()[0], x => true);
                    await AppSession.Until(() => group.Key.IsCollapsed != collapsed && !offers.IsBusy);
                }

                // A tap on the offer's row opens its bottom sheet with its actions.
                Assert.Equal("Blé tendre - livraison juillet|227,00 €/t|10 à 500 t|Objectifs|Objectif 240 €/t - 50 t|Vendre|Fixer un objectif de prix", Shown(await TapOffer(offers, 1001)));
                await PopupNavigation.Instance.PopAllAsync();
            }, 120);
        }

        /// <summary>
        /// Opens the group of offer <paramref name="id"/> on the offers page with a tap on its header if it is closed, then taps the offer's row; returns its bottom sheet.
        /// </summary>
        internal static async Task<Views.Dialogs.BottomSheetDialog> TapOffer(OffersByCerealsViewModel offers, long id)
        {
            var group = offers.Offers.First(x => x.Key.Items.Any(o => o.Id == id));
            if (group.Key.IsCollapsed)
                Tap(OfferViews().First(x => x.BindingContext == group), x => true);
            await AppSession.Until(() => group.Count > 0 && !offers.IsBusy);
            Tap(OfferViews().First(x => x.BindingContext is Model.EntityWrappers.OfferGroupItemEntityWrapper o && o.Id == id), x => true);
            return await Sheet();
        }

        /// <summary>
        /// The views of the offers page's grouped list, as its renderer makes them: each group's header, then its offers.
        /// </summary>
        internal static View[] OfferViews()
        {
            var list = AppSession.Descendants(AppSession.CurrentPage).OfType<CollectionView>().Single();
            return ((IEnumerable<object>)list.ItemsSource).SelectMany(g => new[] { g }.Concat((IEnumerable<object>)g)).Select(x =>
            {
                var view = (View)((DataTemplateSelector)(x is IEnumerable<object> ? list.GroupHeaderTemplate : list.ItemTemplate)).SelectTemplate(x, list).CreateContent();
                view.BindingContext = x;
                return view;
            }).ToArray();
        }

        /// <summary>
        /// The texts of the visible labels under <paramref name="views"/>.
        /// </summary>
        internal static string Shown(params Element[] views)
        {
            IEnumerable<string> Texts(Element e) => e is VisualElement v && !v.IsVisible ? new string[0] : (e is Label l ? new[] { l.Text } : new string[0]).Concat(e.LogicalChildren.SelectMany(Texts));
            return string.Join("|", views.SelectMany(Texts));
        }

        [Fact]
        public void DocActionDownloadsAndOpensTheContractPdf()
        {
            AppSession.Run(async () =>
            {
                await AppSession.LogIn();
                var contracts = await OpenContracts();
                contracts.OnSelectedItemCommand.Execute(contracts.Contracts[0]);
                await AppSession.Until(() => contracts.Contracts[0].Count > 0);
                contracts.ManageContractCommand.Execute(contracts.Contracts[0].First(x => x.Label == "Contrat n°2001"));
                Tap(await Sheet(), x => Equals(x.CommandParameter, 3L));
                await AppSession.Until(() => AppSession.Printed.Any(x => x.StartsWith("[device]")));
                Assert.Contains("[device] Launcher: file=", string.Join(" ", AppSession.Printed));
                Assert.EndsWith("Contrat2001.pdf", AppSession.Printed.First(x => x.StartsWith("[device]")));
                await PopupNavigation.Instance.PopAllAsync();

                // Off Android the PDF opens in the app's reader, which shares it.
                try
                {
                    DeviceInfo.Platform = DevicePlatform.iOS;
                    contracts.ManageContractCommand.Execute(contracts.Contracts[0].First(x => x.Label == "Contrat n°2001"));
                    Tap(await Sheet(), x => Equals(x.CommandParameter, 3L));
                    await AppSession.Until(() => AppSession.CurrentPage.BindingContext is PdfReaderViewModel r && r.FilePath != null);
                    var reader = (PdfReaderViewModel)AppSession.CurrentPage.BindingContext;
                    Assert.EndsWith("Contrat2001.pdf", reader.FilePath);
                    reader.ShareCommand.Execute();
                    await AppSession.Until(() => AppSession.Printed.Any(x => x.StartsWith("[device] Share")));
                }
                finally
                {
                    DeviceInfo.Platform = DevicePlatform.Android;
                }
            }, 120);
        }

        [Fact]
        public void SubscribeToAnOfferUpToTheNewContract()
        {
            AppSession.Run(async () =>
            {
                await AppSession.LogIn();
                var form = await OpenSubscription(1001, 101);
                form.Item.Quantity = "100";
                form.Item.Prices[0].FinalPrice = "225";
                form.FormItems.Single(x => x.IsRequired).Date = new DateTime(2027, 7, 15);
                form.OnValidateCommand.Execute();
                await AppSession.Until(() => AppSession.CurrentPage?.BindingContext is OfferSubscriptionSummaryViewModel s && s.Checkboxes != null && !s.IsBusy);
                var summary = (OfferSubscriptionSummaryViewModel)AppSession.CurrentPage.BindingContext;
                Assert.Contains(AppSession.Descendants(AppSession.CurrentPage).OfType<Label>(), x => x.Text == "Prix net : 225,00 €/t");
                summary.OnShowContractCommand.Execute();
                await AppSession.Until(() => AppSession.Printed.Any(x => x.StartsWith("[device]")) && !summary.IsBusy);
                summary.OnValidateCommand.Execute();
                await AppSession.Until(() => AppSession.Printed.Any(x => x.Contains("Veuillez compléter")) && !summary.IsBusy);
                summary.Checkboxes.Single(x => x.Checkbox.IsRequired).IsChecked = true;
                summary.OnValidateCommand.Execute();
                await AppSession.Until(() => PopupNavigation.Instance.PopupStack.LastOrDefault() is Views.Dialogs.AuthenticationBottomSheetDialog);
                // A second tap while the password is asked is dropped, and the page stays busy.
                summary.OnValidateCommand.Execute();
                Assert.True(AppSession.Descendants(AppSession.CurrentPage).OfType<Views.CustomViews.LoadingView>().Single().IsVisible);
                await EnterPassword("Ble2026!");
                await AppSession.Until(() => AppSession.Printed.Any(x => x.Contains("Votre souscription")));
                Assert.Contains(Calnorex.ApiServer.ApiServerHost.StateOf(AppSession.Server).List("contrats"), x => (double)x["qteContrat"] == 100 && (long)x["idSociete"] == 101);
                await PopupNavigation.Instance.PopAllAsync();
            }, 120);
        }

        [Fact]
        public void ByFingerprintTheNewContractIsListedAndAFailedConfirmationIsQueued()
        {
            var state = Calnorex.ApiServer.ApiServerHost.StateOf(AppSession.Server);
            var contracts = state.Data["contrats"].ToJsonString();
            var documents = state.Data["documents"].ToJsonString();
            AppSession.Run(async () =>
            {
                try
                {
                    await AppSession.LogIn();
                    Plugin.Fingerprint.SimulatedSensor.Available = true;
                    await Summary(await OpenSubscription(1001, 101), "120");
                    await AppSession.Until(() => PopupNavigation.Instance.PopupStack.LastOrDefault() is Views.Dialogs.AuthenticationBottomSheetDialog);
                    // The price left as the form filled it: base price and the offer's fees and bonuses.
                    Assert.Contains(AppSession.Descendants(AppSession.CurrentPage).OfType<Label>(), x => x.Text == "Prix net : 227,00 €/t");
                    var sheet = PopupNavigation.Instance.PopupStack.Last();
                    sheet.GetType().GetMethod("OnFingerprint", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(sheet, new object[] { null, EventArgs.Empty });
                    await AppSession.Until(() => AppSession.Printed.Any(x => x.Contains("Votre souscription")));
                    var added = state.List("contrats").Last();
                    await PopupNavigation.Instance.PopAllAsync();
                    var list = await OpenContracts();
                    var ble = list.Contracts.First(x => x.Key.Title == "Blé tendre");
                    list.OnSelectedItemCommand.Execute(ble);
                    await AppSession.Until(() => ble.Count > 0);
                    Assert.Contains(ble, x => x.Label == (string)added["libelle"]);

                    var summary = await Summary(await OpenSubscription(1001, 101), "130");
                    var sent = state.Subscriptions.Count;
                    var shown = MenuAndSettingsTests.Shown();
                    state.FailNextPut = true;
                    await EnterPassword("Ble2026!");
                    await AppSession.Until(() => state.Subscriptions.Skip(sent).Any(x => (double)x["quantite"] == 130) && shown.Count > 0);
                    Assert.False(state.FailNextPut);
                    Assert.Equal("Votre souscription a bien été enregistrée.", shown.Single());
                }
                finally
                {
                    Plugin.Fingerprint.SimulatedSensor.Available = false;
                    lock (state)
                    {
                        state.FailNextPut = false;
                        state.Data["contrats"] = System.Text.Json.Nodes.JsonNode.Parse(contracts);
                        state.Data["documents"] = System.Text.Json.Nodes.JsonNode.Parse(documents);
                    }
                    await PopupNavigation.Instance.PopAllAsync();
                }
            }, 120);
        }

        [Fact]
        public void QuantityPriceAndSurfaceRulesOfTheForm()
        {
            AppSession.Run(async () =>
            {
                await AppSession.LogIn();
                var form = await OpenSubscription(1001, 101);
                Assert.Equal("220", form.Item.Prices[0].FinalPrice);
                form.FormItems.Single(x => x.IsRequired).Date = new DateTime(2027, 7, 15);
                foreach (var (quantity, price, message) in new[]
                {
                    ("5", "225", "La quantité ne peut pas être inférieure à 10."),
                    ("600", "225", "La quantité ne peut pas excéder 500."),
                    ("100", "250", "Le montant saisi ne peut pas excéder 240 €/T."),
                    ("102", "225", "La quantité doit être un multiple de 5 t."),
                })
                {
                    form.Item.Quantity = quantity;
                    form.Item.Prices[0].FinalPrice = price;
                    form.OnValidateCommand.Execute();
                    await AppSession.Until(() => AppSession.Printed.Any(x => x.Contains(message)) && !form.IsBusy);
                    Assert.Same(form, AppSession.CurrentPage.BindingContext);
                    await PopupNavigation.Instance.PopAllAsync();
                }

                await AppSession.LogIn("pleroux", "Colza2026!");
                Tap(await TapOffer(await OpenOffers("Blé tendre"), 1002), x => Equals(x.CommandParameter, 1L));
                await AppSession.Until(() => AppSession.CurrentPage?.BindingContext is OfferSubscriptionViewModel vm && vm.Item != null && !vm.IsBusy);
                form = (OfferSubscriptionViewModel)AppSession.CurrentPage.BindingContext;
                form.Item.Surface = "2";
                form.Item.Yield = "8";
                Assert.Equal("Soit une quantité de 16T", form.Item.SurfaceYieldLabel);
                form.OnValidateCommand.Execute();
                await AppSession.Until(() => AppSession.Printed.Any(x => x.Contains("La quantité ne peut pas être inférieure à 20.")) && !form.IsBusy);
                await PopupNavigation.Instance.PopAllAsync();
                // A decimal surface reads the same with a dot or a comma, whatever the device's culture.
                form.Item.Surface = "2.5";
                Assert.Equal("Soit une quantité de 20T", form.Item.SurfaceYieldLabel);
            }, 120);
        }

        /// <summary>
        /// Fills <paramref name="form"/> with <paramref name="quantity"/> and a delivery date, validates, ticks the required box on the summary and validates it.
        /// </summary>
        private static async Task<OfferSubscriptionSummaryViewModel> Summary(OfferSubscriptionViewModel form, string quantity)
        {
            form.Item.Quantity = quantity;
            form.FormItems.Single(x => x.IsRequired).Date = new DateTime(2027, 7, 15);
            form.OnValidateCommand.Execute();
            await AppSession.Until(() => AppSession.CurrentPage?.BindingContext is OfferSubscriptionSummaryViewModel s && s.Checkboxes != null && !s.IsBusy);
            var summary = (OfferSubscriptionSummaryViewModel)AppSession.CurrentPage.BindingContext;
            summary.Checkboxes.Single(x => x.Checkbox.IsRequired).IsChecked = true;
            summary.OnValidateCommand.Execute();
            return summary;
        }

        /// <summary>
        /// An objective just set on contract 2002 shows its delete icon; contract 2001's
        /// objective, then offer 1001's, is removed from the bottom sheet after the password.
        /// </summary>
        [Fact]
        public void RemoveAPriceObjectiveFromTheBottomSheet()
        {
            var state = Calnorex.ApiServer.ApiServerHost.StateOf(AppSession.Server);
            var saved = state.Data["contrats"].ToJsonString();
            var savedOffers = state.Data["offres"].ToJsonString();
            var contract = state.List("contrats").Single(x => (long)x["item"]["id"] == 2001)["item"];
            AppSession.Run(async () =>
            {
                try
                {
                    await AppSession.LogIn();
                    var contracts = await OpenContractSheet("Colza", 2002);
                    Assert.Empty(SheetItem(await Sheet()).Objectifs);
                    Tap(await Sheet(), x => Equals(x.CommandParameter, 2L));
                    await AppSession.Until(() => AppSession.CurrentPage?.BindingContext is OfferSubscriptionViewModel vm && vm.Item != null && !vm.IsBusy);
                    var form = (OfferSubscriptionViewModel)AppSession.CurrentPage.BindingContext;
                    form.Item.Quantity = "20";
                    form.Item.Prices[0].FinalPrice = "500";
                    form.OnValidateCommand.Execute();
                    await AppSession.Until(() => AppSession.CurrentPage?.BindingContext is OfferSubscriptionSummaryViewModel s && s.Checkboxes != null && !s.IsBusy);
                    var summary = (OfferSubscriptionSummaryViewModel)AppSession.CurrentPage.BindingContext;
                    summary.Checkboxes.Single(x => x.Checkbox.IsRequired).IsChecked = true;
                    summary.OnValidateCommand.Execute();
                    await EnterPassword("Ble2026!");
                    await AppSession.Until(() => AppSession.CurrentPage?.BindingContext == contracts && !summary.IsBusy);
                    contracts.IsRefreshing = true;
                    contracts.RefreshCommand.Execute();
                    await AppSession.Until(() => !contracts.IsRefreshing && !contracts.IsBusy);
                    await OpenContractSheet("Colza", 2002, contracts);
                    var delete = AppSession.Descendants(await Sheet()).OfType<StackLayout>().Single(v => v.GestureRecognizers.OfType<TapGestureRecognizer>().Any(x => x.CommandParameter is Model.Entities.Base.BaseObjectifEntity));
                    Assert.True(delete.IsVisible);
                    Assert.Equal("Prix objectif : 500,00 €/t - 20 t", SheetItem(await Sheet()).Objectifs.Single().Label);
                    await PopupNavigation.Instance.PopAllAsync();

                    await OpenContractSheet("Blé tendre", 2001, contracts);
                    Assert.True(SheetItem(await Sheet()).CanDeleteObjectif);
                    Tap(await Sheet(), x => x.CommandParameter is Model.Entities.Base.BaseObjectifEntity o && o.CalnorexId == 7002);
                    await AppSession.Until(() => AppSession.CurrentPage?.BindingContext is OfferSubscriptionSummaryViewModel s && s.Item != null && !s.IsBusy);
                    summary = (OfferSubscriptionSummaryViewModel)AppSession.CurrentPage.BindingContext;
                    Assert.Equal("Objectif 235 €/t - 100 t", summary.Item.FirstLabel);
                    Assert.Single(contract["objectifsPrix"].AsArray());
                    summary.OnValidateCommand.Execute();
                    await EnterPassword("Ble2026!");
                    await AppSession.Until(() => AppSession.CurrentPage?.BindingContext == contracts && !summary.IsBusy);
                    Assert.Empty(contract["objectifsPrix"].AsArray());
                    contracts.IsRefreshing = true;
                    contracts.RefreshCommand.Execute();
                    await AppSession.Until(() => !contracts.IsRefreshing && !contracts.IsBusy);
                    await OpenContractSheet("Blé tendre", 2001, contracts);
                    Assert.Empty(SheetItem(await Sheet()).Objectifs);
                    await PopupNavigation.Instance.PopAllAsync();

                    // From an offer: the sync that follows the removal leaves its sheet without the objective, with no pull.
                    await ((NavigationPage)Application.Current.MainPage).PopToRootAsync();
                    var offers = await OpenOffers("Blé tendre");
                    Tap(await TapOffer(offers, 1001), x => x.CommandParameter is Model.Entities.Base.BaseObjectifEntity o && o.CalnorexId == 7001);
                    await ChooseFarm(101);
                    await AppSession.Until(() => AppSession.CurrentPage?.BindingContext is OfferSubscriptionSummaryViewModel s && s.Item != null && !s.IsBusy);
                    summary = (OfferSubscriptionSummaryViewModel)AppSession.CurrentPage.BindingContext;
                    summary.OnValidateCommand.Execute();
                    await EnterPassword("Ble2026!");
                    await AppSession.Until(() => AppSession.CurrentPage?.BindingContext is OffersViewModel { IsBusy: false } && !summary.IsBusy);
                    await AppSession.PreviousAppQuiet();
                    Assert.Empty(SheetItem(await TapOffer(await OpenOffers("Blé tendre"), 1001)).Objectifs);
                }
                finally
                {
                    lock (state)
                    {
                        state.Data["contrats"] = System.Text.Json.Nodes.JsonNode.Parse(saved);
                        state.Data["offres"] = System.Text.Json.Nodes.JsonNode.Parse(savedOffers);
                    }
                    var sync = ((App)Application.Current).Container.Resolve<Services.Interfaces.ISyncService>();
                    await sync.LoadContracts(2026, true);
                    await sync.LoadOffers(2026, true);
                    await PopupNavigation.Instance.PopAllAsync();
                }
            }, 180);
        }

        /// <summary>
        /// Opens the contracts from the menu and pulls to refresh: the list is then the server's,
        /// whatever a farm chosen earlier left in the local data.
        /// </summary>
        private static async Task<ContractAgriViewModel> OpenContracts()
        {
            var contracts = await AppSession.OpenFromMenu<ContractAgriViewModel>(NavigationPageEnum.AgriContract, x => x.Contracts?.Count > 0);
            contracts.IsRefreshing = true;
            contracts.RefreshCommand.Execute();
            await AppSession.Until(() => !contracts.IsRefreshing && !contracts.IsBusy);
            return contracts;
        }

        /// <summary>
        /// Opens the contracts from the menu (or takes <paramref name="contracts"/>), expands <paramref name="culture"/> and opens contract <paramref name="id"/>'s bottom sheet.
        /// </summary>
        private static async Task<ContractAgriViewModel> OpenContractSheet(string culture, long id, ContractAgriViewModel contracts = null)
        {
            contracts ??= await OpenContracts();
            var group = contracts.Contracts.First(x => x.Key.Title == culture);
            if (group.Key.IsCollapsed)
                contracts.OnSelectedItemCommand.Execute(group);
            await AppSession.Until(() => group.Count > 0 && !contracts.IsBusy);
            contracts.ManageContractCommand.Execute(group.First(x => x.Label == "Contrat n°" + id));
            await Sheet();
            return contracts;
        }

        /// <summary>
        /// Types <paramref name="password"/> in the authentication sheet and validates.
        /// </summary>
        internal static async Task EnterPassword(string password)
        {
            await AppSession.Until(() => PopupNavigation.Instance.PopupStack.LastOrDefault() is Views.Dialogs.AuthenticationBottomSheetDialog);
            var sheet = PopupNavigation.Instance.PopupStack.Last();
            AppSession.Descendants(sheet).OfType<Entry>().First().Text = password;
            sheet.GetType().GetMethod("OnValidate", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(sheet, new object[] { null, EventArgs.Empty });
        }

        /// <summary>
        /// Opens the subscription form of offer <paramref name="offerId"/> (blé tendre) for <paramref name="companyId"/>.
        /// </summary>
        internal static async Task<OfferSubscriptionViewModel> OpenSubscription(long offerId, long companyId)
        {
            Tap(await TapOffer(await OpenOffers("Blé tendre"), offerId), x => Equals(x.CommandParameter, 1L));
            await ChooseFarm(companyId);
            await AppSession.Until(() => AppSession.CurrentPage?.BindingContext is OfferSubscriptionViewModel vm && vm.Item != null && !vm.IsBusy);
            return (OfferSubscriptionViewModel)AppSession.CurrentPage.BindingContext;
        }

        /// <summary>
        /// Waits for the farm picker and taps <paramref name="companyId"/>.
        /// </summary>
        private static async Task ChooseFarm(long companyId)
        {
            await AppSession.Until(() => PopupNavigation.Instance.PopupStack.LastOrDefault() is Views.Dialogs.PickerListDialog);
            var picker = PopupNavigation.Instance.PopupStack.Last();
            TapItem(picker, Items<Model.CustomObjects.PickerListItem>(picker).Single(x => x.Id == companyId));
        }

        /// <summary>
        /// Opens the offers tab, then the offers of <paramref name="culture"/>.
        /// </summary>
        internal static async Task<OffersByCerealsViewModel> OpenOffers(string culture)
        {
            var tabs = (TabbedPage)((NavigationPage)Application.Current.MainPage).RootPage;
            tabs.CurrentPage = tabs.Children.Single(x => x.BindingContext is OffersViewModel);
            var vm = (OffersViewModel)tabs.CurrentPage.BindingContext;
            await AppSession.Until(() => vm.Cultures.Count > 0 && !vm.IsBusy);
            TapItem(tabs.CurrentPage, vm.Cultures.First(x => x.Title == culture));
            await AppSession.Until(() => AppSession.CurrentPage?.BindingContext is OffersByCerealsViewModel o && o.Offers.Count > 0 && !o.IsBusy);
            return (OffersByCerealsViewModel)AppSession.CurrentPage.BindingContext;
        }

        /// <summary>
        /// Waits for the bottom sheet.
        /// </summary>
        internal static async Task<Views.Dialogs.BottomSheetDialog> Sheet()
        {
            await AppSession.Until(() => PopupNavigation.Instance.PopupStack.LastOrDefault() is Views.Dialogs.BottomSheetDialog);
            return (Views.Dialogs.BottomSheetDialog)PopupNavigation.Instance.PopupStack.Last();
        }

        /// <summary>
        /// The item the bottom sheet shows.
        /// </summary>
        internal static Model.EntityWrappers.OfferGroupItemEntityWrapper SheetItem(Page sheet)
            => AppSession.Descendants(sheet).OfType<Views.CustomViews.BottomSheetView>().Single().SelectedItem;

        /// <summary>
        /// Taps the first view under <paramref name="root"/> whose tap recognizer matches.
        /// </summary>
        internal static void Tap(Element root, Func<TapGestureRecognizer, bool> match)
        {
            var view = AppSession.Descendants(root).OfType<View>().First(v => v.GestureRecognizers.OfType<TapGestureRecognizer>().Any(match));
            var tap = view.GestureRecognizers.OfType<TapGestureRecognizer>().First(match);
            typeof(TapGestureRecognizer).GetMethod("SendTapped", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic)
                .Invoke(tap, new object[] { view });
        }

        /// <summary>
        /// The items of the first collection view under <paramref name="root"/>.
        /// </summary>
        internal static T[] Items<T>(Element root)
            => ((System.Collections.IEnumerable)AppSession.Descendants(root).OfType<CollectionView>().First().ItemsSource).Cast<T>().ToArray();

        /// <summary>
        /// Taps <paramref name="item"/> in the first collection view under <paramref name="root"/>, as its template shows it.
        /// </summary>
        internal static void TapItem(Element root, object item)
        {
            var list = AppSession.Descendants(root).OfType<CollectionView>().First();
            var view = (View)list.ItemTemplate.CreateContent();
            view.BindingContext = item;
            list.AddLogicalChild(view);
            Tap(view, x => Equals(x.CommandParameter, item));
        }
    }
}
