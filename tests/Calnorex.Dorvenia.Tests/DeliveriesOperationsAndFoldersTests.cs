using System;
using System.Linq;
using System.Threading.Tasks;
using Calnorex.Dorvenia.Commons.Enums;
using Calnorex.Dorvenia.Model.CustomObjects;
using Calnorex.ApiServer;
using Calnorex.Dorvenia.ViewModels;
using Calnorex.Dorvenia.Views.CustomViews;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xunit;

namespace Calnorex.Dorvenia.Tests
{
    /// <summary>
    /// Agri deliveries and summary, futures operations, farm and year switch, the TC side.
    /// </summary>
    [Collection("App")]
    public class DeliveriesOperationsAndFoldersTests
    {
        /// <summary>
        /// Taps the row of the popup on top whose binding context satisfies <paramref name="row"/>.
        /// </summary>
        private static void TapInPopup(Func<object, bool> row)
        {
            var popup = PopupNavigation.Instance.PopupStack.Last();
            var view = AppSession.Descendants(popup).OfType<View>()
                .First(x => x.BindingContext != null && row(x.BindingContext) && x.GestureRecognizers.OfType<TapGestureRecognizer>().Any());
            view.GestureRecognizers.OfType<TapGestureRecognizer>().First().SendTapped(view);
        }

        /// <summary>
        /// Clicks the button of the popup on top that reads <paramref name="text"/>.
        /// </summary>
        private static void ClickInPopup(string text)
        {
            var popup = PopupNavigation.Instance.PopupStack.Last();
            ((IButtonController)AppSession.Descendants(popup).OfType<Button>().First(x => x.Text == text)).SendClicked();
        }

        private static void Tap(View view)
        {
            ((TapGestureRecognizer)view.GestureRecognizers[0]).SendTapped(view);
        }

        [Fact]
        public void AgriDeliveriesByDateOrCultureAndSummary()
        {
            AppSession.Run(async () =>
            {
                await AppSession.LogIn();
                var deliveries = await AppSession.OpenFromMenu<DeliveriesAgriPageViewModel>(NavigationPageEnum.Deliveries);
                await AppSession.Until(() => deliveries.Deliveries?.FirstOrDefault()?.Key.IsCollapsed == false);
                var page = AppSession.CurrentPage;
                string Shown() => string.Join("|", AppSession.Descendants(page).OfType<Label>().Where(x => x.IsVisible).Select(x => x.Text));
                // The totals, the quality headers, then the groups by date, latest first, the first one open.
                Assert.StartsWith($"Toutes les exploitations|3 livraisons|{306.4} T|RÉCOLTE|2026|Grouper par culture :|Humidité|PS|Impuretés|"
                    + "18/07/2026|140 T|1 BL|Blé tendre|-|Bon n°4002|140 t|Silo de Chartres||15,0|76|1,0|18/07/2026|"
                    + $"12/07/2026|{72.4} T|1 BL|05/07/2026|94 T|1 BL|Dernière mise à jour", Shown());

                // Grouped by culture, every group starts closed; a tap on its header opens it, a second one closes it.
                AppSession.Descendants(page).OfType<Switch>().Single().IsToggled = true;
                await AppSession.Until(() => deliveries.Deliveries.Any(x => x.Key.Title == "Colza") && !deliveries.IsBusy);
                var wheat = deliveries.Deliveries.Single(x => x.Key.Title == "Blé tendre");
                var header = AppSession.Descendants(page).OfType<Grid>().Single(x => x.BindingContext == wheat && x.GestureRecognizers.Any());
                Tap(header);
                await AppSession.Until(() => wheat.Count == 2);
                // Now each row shows its date too.
                Assert.Contains($"|Blé tendre|{212.4} T|2 BL|Blé tendre|-|Bon n°4002|140 t|Silo de Chartres||{new DateTime(2026, 7, 18):d}|15,0|76|1,0|18/07/2026|"
                    + $"Blé tendre|-|Bon n°4001|72,4 t|Silo de Chartres||{new DateTime(2026, 7, 12):d}|14,8|77|1,2|12/07/2026|Colza|94 T|1 BL|", Shown());
                Assert.Equal(new[] { false, true }, wheat.Select(x => x.IsLastItem));
                Tap(header);
                Assert.Equal((true, 0), (wheat.Key.IsCollapsed, wheat.Count));

                var summary = await AppSession.OpenFromMenu<DeliveriesSummaryViewModel>(NavigationPageEnum.DeliveriesSummary);
                await AppSession.Until(() => summary.Deliveries.Count == 2 && !summary.IsBusy);
                var rapeseed = summary.Deliveries.Single(x => x.Name == "Colza");
                Assert.Equal((94d, 26d, 10d, 16d, 468d, 78d), (rapeseed.Delivered, rapeseed.ToDeliver, rapeseed.Deposit, rapeseed.ToSell, rapeseed.PotentialAverage, rapeseed.CaSecur));
                summary.OnSelectedItemCommand.Execute(rapeseed);
                Assert.Equal((true, "Fermer"), (rapeseed.IsOpen, rapeseed.ButtonText));
            }, 120);
        }

        [Fact]
        public void FuturesOperationsPoOnlyOrAllWithBottomSheet()
        {
            AppSession.Run(async () =>
            {
                await AppSession.LogIn();
                var operations = await AppSession.OpenFromMenu<OperationViewModel>(NavigationPageEnum.Operation);
                await AppSession.Until(() => operations.Operations?.FirstOrDefault()?.Key.IsCollapsed == false);
                Assert.Equal(("3 opération(s) à terme", "Plus-value réelle : 1250,00 €"), (operations.OperationHeader.Title, operations.OperationHeader.Subtitle));
                Assert.Equal(new[] { "Blé tendre", "Colza" }, operations.Operations.Select(x => x.Key.Title));
                Assert.Equal(new[] { 3002L }, operations.Operations[0].Select(x => x.CalnorexOperationId));

                operations.IsOperationExpanded = true;
                await AppSession.Until(() => operations.Operations?.FirstOrDefault()?.Key.CountOfOperation == 2 && !operations.IsBusy);
                Assert.Equal("Masquer les PO", operations.SwitchLabel);
                operations.OnSelectedItemCommand.Execute(operations.Operations[0]);
                Assert.Equal(new[] { 3001L, 3002L }, operations.Operations[0].Select(x => x.CalnorexOperationId));

                // Each operation's bottom sheet shows its own price objectives only.
                foreach (var (item, objective) in new[] { (0, false), (1, true) })
                {
                    operations.ManageOperationCommand.Execute(operations.Operations[0][item]);
                    await AppSession.Until(() => PopupNavigation.Instance.PopupStack.Any() && !operations.IsBusy);
                    var sheet = AppSession.Printed.Last(x => x.StartsWith("[popup] BottomSheetDialog"));
                    Assert.Equal(objective, sheet.Contains("PO 240 €/t - 30 t"));
                    await PopupNavigation.Instance.PopAllAsync();
                }
            }, 120);
        }

        [Fact]
        public void SwitchFarmAndHarvestYear()
        {
            AppSession.Run(async () =>
            {
                await AppSession.LogIn();
                var deliveries = await AppSession.OpenFromMenu<DeliveriesAgriPageViewModel>(NavigationPageEnum.Deliveries);
                await AppSession.Until(() => deliveries.Deliveries?.FirstOrDefault()?.Key.IsCollapsed == false);
                // The header's farm picker and the year selector of the page.
                var page = AppSession.CurrentPage;
                var farms = AppSession.Descendants(page).OfType<MultiFarmingSubTitleView>().Single();
                var farmName = AppSession.Descendants(farms).OfType<Label>().Single();
                Assert.Equal((true, "Toutes les exploitations"), (farms.Content.IsVisible, farmName.Text));
                foreach (var (farm, dates) in new[] { ("GAEC du Moulin", "05/07/2026"), ("Toutes les exploitations", "18/07/2026 12/07/2026 05/07/2026") })
                {
                    Tap(AppSession.Descendants(farms).OfType<View>().First(x => x.GestureRecognizers.Any()));
                    await AppSession.Until(() => PopupNavigation.Instance.PopupStack.Any());
                    TapInPopup(x => x is PickerListItem item && item.Text == farm);
                    await AppSession.Until(() => string.Join(" ", deliveries.Deliveries.Select(x => x.Key.Title)) == dates);
                    Assert.Equal(farm, farmName.Text);
                }

                // The year selector's left arrow: the year before.
                Tap(AppSession.Descendants(AppSession.Descendants(page).OfType<HarvestYearSelectorView>().Single()).OfType<View>().First(x => x.GestureRecognizers.Any()));
                await AppSession.Until(() => deliveries.Deliveries.FirstOrDefault()?.Key.Title == "01/07/2025");
                Assert.Equal((1, 80d), (deliveries.CountOfDeliveries, deliveries.WeightOfDeliveries));
            }, 120);
        }

        [Fact]
        public void TcFoldersSearchDetailsOpenAndBack()
        {
            AppSession.Run(async () =>
            {
                var app = await AppSession.LogIn("mmartin", "Tc2026!");
                var tabs = (TabbedPage)((NavigationPage)app.MainPage).RootPage;
                await AppSession.Until(() => tabs.Children.Any(x => x.BindingContext is FoldersViewModel));
                // The home's generic cards of all the trader's clients, each in its own place; no offers card.
                var home = (HomePageViewModel)tabs.Children[0].BindingContext;
                await AppSession.Until(() => home.GenericList.Count == 3);
                Assert.Equal(new[] { "Blé tendre livré", "Contrats colza", "Blé tendre soldé" }, home.GenericList.Select(x => x.Title));
                tabs.CurrentPage = tabs.Children.First(x => x.BindingContext is FoldersViewModel);
                var folders = (FoldersViewModel)tabs.CurrentPage.BindingContext;
                await AppSession.Until(() => folders.Companies.Count == 3 && !folders.IsBusy);

                // Search: client number or name start 1, contact start 2, city start 3, name, contact,
                // city contains 4, 5, 6, address 7; every word must match; best scores first.
                foreach (var (text, found) in new[]
                {
                    ("voves", "SCEA Les Grands Champs:3"), ("dupont", "EARL des Tilleuls:2 GAEC du Moulin:2"), ("c000103", "SCEA Les Grands Champs:1"),
                    ("du", "GAEC du Moulin:1 EARL des Tilleuls:2"), ("ulin", "GAEC du Moulin:4"), ("pont", "EARL des Tilleuls:5 GAEC du Moulin:5"),
                    ("tres", "EARL des Tilleuls:6"), ("chemin", "SCEA Les Grands Champs:7"), ("dupont voves", ""),
                })
                {
                    folders.SearchText = text;
                    await AppSession.Until(() => string.Join(" ", folders.Companies.Select(x => x.CompanyName + ":" + x.Scoring)) == found);
                }
                folders.SearchText = "";
                await AppSession.Until(() => folders.Companies.Count == 3);

                var moulin = folders.Companies.First(x => x.CompanyId == 102);
                folders.OpenInfosCommand.Execute(moulin);
                await AppSession.Until(() => PopupNavigation.Instance.PopupStack.Any());
                Assert.Contains("[popup] CompanyDetailDialog: GAEC du Moulin | Claire DUPONT", AppSession.Printed.Last());
                await PopupNavigation.Instance.PopAllAsync();

                folders.OnSelectedItemCommand.Execute(moulin);
                await AppSession.Until(() => PopupNavigation.Instance.PopupStack.Any());
                ClickInPopup("Oui");
                await AppSession.Until(() => AppSession.Printed.Last().EndsWith("createTab=MyData&createTab=OffersPage&selectedTab=HomePage"), 40);
                var preferences = Preferences(app);
                Assert.Equal((true, 101L, "101-102"), (preferences.IsModeAgri, preferences.SelectedFolderId, preferences.UserCompanyIds));
                // The folder's home shows its companies' cards and, in agri mode, the offers card.
                var cards = AppSession.CurrentPage.FindByName<FlexLayout>("CollectionGeneric");
                await AppSession.Until(() => cards.Children.Count == 3);
                Assert.Equal(new[] { "Offres en cours", "Blé tendre livré", "Contrats colza" }, cards.Children.Select(x => AppSession.Descendants(x).OfType<Label>().First().Text));

                ((ViewModelBase)AppSession.CurrentPage.BindingContext).OnBackTCCommand.Execute();
                await AppSession.Until(() => AppSession.CurrentPage?.BindingContext is FoldersViewModel, 40);
                Assert.False(preferences.IsModeAgri);

                // With changerAgri below Write, a tap on a folder asks nothing and opens nothing.
                var right = ApiServerHost.StateOf(AppSession.Server).List("utilisateurs").First(x => (string)x["username"] == "mmartin")["droits"].AsArray().First(x => (string)x["code"] == "changerAgri");
                right["niveauDroit"] = "1";
                try
                {
                    app = await AppSession.LogIn("mmartin", "Tc2026!");
                    tabs = (TabbedPage)((NavigationPage)app.MainPage).RootPage;
                    await AppSession.Until(() => tabs.Children.Any(x => x.BindingContext is FoldersViewModel { IsBusy: false, Companies.Count: 3 }));
                    folders = (FoldersViewModel)tabs.Children.First(x => x.BindingContext is FoldersViewModel).BindingContext;
                    folders.OnSelectedItemCommand.Execute(folders.Companies.First(x => x.CompanyId == 103));
                    await AppSession.Until(() => !folders.IsBusy);
                    Assert.Empty(PopupNavigation.Instance.PopupStack);
                    Assert.False(Preferences(app).IsModeAgri);
                }
                finally
                {
                    right["niveauDroit"] = "2";
                }
            }, 120);
        }

        [Fact]
        public void TcPricesMarginsContractInItsFolder()
        {
            AppSession.Run(async () =>
            {
                var app = await AppSession.LogIn("mmartin", "Tc2026!");
                var preferences = Preferences(app);
                try
                {
                    // Deliveries of all clients, newest first; a tap opens the delivery's folder.
                    var deliveries = await AppSession.OpenFromMenu<DeliveriesTCPageViewModel>(NavigationPageEnum.TcDeliveries);
                    await AppSession.Until(() => deliveries.DeliveryList.Count == 5 && !deliveries.IsBusy);
                    Assert.Equal(new[] { 4005L, 4002, 4001, 4003, 4004 }, deliveries.DeliveryList.Select(x => x.Id));
                    Assert.Equal(new[] { "Humidité", "PS", "Impuretés" }, deliveries.Headers.Select(x => x.Text));
                    deliveries.OnSelectedItemCommand.Execute(deliveries.DeliveryList[0]);
                    await AppSession.Until(() => PopupNavigation.Instance.PopupStack.Any());
                    Assert.Contains("Ouvrir le dossier SCEA Les Grands Champs ?", AppSession.Printed.Last());
                    ClickInPopup("Oui");
                    await AppSession.Until(() => AppSession.Printed.Last().EndsWith("createTab=MyData&createTab=OffersPage&selectedTab=HomePage"), 40);
                    Assert.Equal((true, 103L, 103L, "103", "SCEA Les Grands Champs"), (preferences.IsModeAgri, preferences.SelectedFolderId, preferences.SelectedCompanyId, preferences.UserCompanyIds, preferences.SelectedCompanyName));

                    // Back in TC mode the folders page loads first; a tap while it loads is dropped.
                    ((ViewModelBase)AppSession.CurrentPage.BindingContext).OnBackTCCommand.Execute();
                    await AppSession.Until(() => AppSession.CurrentPage?.BindingContext is FoldersViewModel { IsBusy: false }, 40);
                    var tabs = (TabbedPage)((NavigationPage)app.MainPage).RootPage;
                    tabs.CurrentPage = tabs.Children.First(x => x.BindingContext is PricesViewModel);
                    var prices = (PricesViewModel)tabs.CurrentPage.BindingContext;
                    await AppSession.Until(() => prices.Prices?.Count == 2 && !prices.IsBusy);
                    Assert.Equal("Prix indicatifs du 11/12/2026, susceptibles d'évoluer.", prices.Alert);
                    Assert.Equal(new[] { "Blé tendre:2", "Colza:0" }, prices.Prices.Select(x => x.Key.Title + ":" + x.Count));

                    var marges = await AppSession.OpenFromMenu<MargePageViewModel>(NavigationPageEnum.Margin);
                    await AppSession.Until(() => marges.Marges?.Count() == 3);
                    Assert.Equal(new[] { "Blé tendre", "dont contrats", "Colza" }, marges.Marges.Select(x => x.FirstLabel));
                    await ((NavigationPage)app.MainPage).PopAsync();

                    // The contract opens in its folder: LoadingPage's deep link shows its bottom sheet.
                    var contracts = await AppSession.OpenFromMenu<ContractViewModel>(NavigationPageEnum.Contracts);
                    await AppSession.Until(() => contracts.Contracts?.Count == 4 && !contracts.IsBusy);
                    contracts.ManageContractCommand.Execute(contracts.Contracts.First(x => x.ContractId == "2_103_2004"));
                    await AppSession.Until(() => PopupNavigation.Instance.PopupStack.Any());
                    // A second tap while the question is open is dropped, and the page stays busy.
                    contracts.ManageContractCommand.Execute(contracts.Contracts.First(x => x.ContractId == "2_103_2004"));
                    Assert.True(AppSession.Descendants(AppSession.CurrentPage).OfType<Views.CustomViews.LoadingView>().Single().IsVisible);
                    ClickInPopup("Oui");
                    await AppSession.Until(() => AppSession.WasPrinted("[popup] BottomSheetDialog: Blé tendre - Contrat n°2004"), 40);
                    Assert.Contains(AppSession.Printed, x => x.EndsWith("selectedTab=MyData/AgriContractPage"));
                    Assert.IsType<ContractAgriViewModel>(AppSession.CurrentPage.BindingContext);
                }
                finally
                {
                    await PopupNavigation.Instance.PopAllAsync();
                }
            }, 120);
        }

        private static Helpers.Interfaces.IPreferencesHelper Preferences(App app)
        {
            return (Helpers.Interfaces.IPreferencesHelper)app.Container.Resolve(typeof(Helpers.Interfaces.IPreferencesHelper));
        }
    }
}
