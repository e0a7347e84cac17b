using System;
using System.Linq;
using System.Threading.Tasks;
using Calnorex.Dorvenia.Commons.Enums;
using Calnorex.Dorvenia.ViewModels;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xunit;

namespace Calnorex.Dorvenia.Tests
{
    /// <summary>
    /// Issue 11 (J12–J17): contracts, bottom sheet, contract PDF, offers, subscription, price objective removal.
    /// </summary>
    [Collection("App")]
    public class Job11Tests
    {
        [Fact]
        public void J12ContractsOfAYearByCultureSwitchExpandAndYear()
        {
            AppSession.Run(async () =>
            {
                await AppSession.LogIn();
                var vm = await OpenFromMenu<ContractAgriViewModel>(NavigationPageEnum.AgriContract, x => x.Contracts?.Count > 0);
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
                vm.Year = 2026;
                await AppSession.Until(() => vm.Contracts.Count == 2 && !vm.IsBusy);
            }, 120);
        }

        [Fact]
        public void J13BottomSheetListsTheItemsActionsAndAsksForTheCompany()
        {
            AppSession.Run(async () =>
            {
                await AppSession.LogIn();
                var contracts = await OpenFromMenu<ContractAgriViewModel>(NavigationPageEnum.AgriContract, x => x.Contracts?.Count > 0);
                var item = contracts.Contracts.SelectMany(x => x).FirstOrDefault();
                contracts.OnSelectedItemCommand.Execute(contracts.Contracts[0]);
                await AppSession.Until(() => contracts.Contracts[0].Count > 0);
                contracts.ManageContractCommand.Execute(contracts.Contracts[0].First(x => x.Label == "Contrat n°2001"));
                var sheet = await Sheet();
                Assert.Equal(new[] { "Fixer un objectif de prix", "Voir le contrat", "Voir les livraisons" }, SheetItem(sheet).Actions.Select(x => x.Name));
                Assert.Equal("Objectif 235 €/t - 100 t", SheetItem(sheet).Objectifs.Single().Label);
                Tap(sheet, x => x.CommandParameter == null);
                await AppSession.Until(() => PopupNavigation.Instance.PopupStack.Count == 0);
            }, 120);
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
            => Views(sheet).OfType<Views.CustomViews.BottomSheetView>().Single().SelectedItem;

        /// <summary>
        /// Taps the first view under <paramref name="root"/> whose tap recognizer matches.
        /// </summary>
        internal static void Tap(Element root, Func<TapGestureRecognizer, bool> match)
        {
            var view = Views(root).First(v => v.GestureRecognizers.OfType<TapGestureRecognizer>().Any(match));
            var tap = view.GestureRecognizers.OfType<TapGestureRecognizer>().First(match);
            typeof(TapGestureRecognizer).GetMethod("SendTapped", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic)
                .Invoke(tap, new object[] { view });
        }

        private static System.Collections.Generic.IEnumerable<View> Views(Element root)
            => (root is View v ? new[] { v } : new View[0]).Concat(((IElementController)root).LogicalChildren.SelectMany(Views));

        /// <summary>
        /// Opens the menu from the home page's title bar, then the entry for <paramref name="page"/>.
        /// </summary>
        internal static async Task<T> OpenFromMenu<T>(NavigationPageEnum page, Func<T, bool> ready) where T : class
        {
            ((ViewModelBase)AppSession.CurrentPage.BindingContext).OnNavigateCommand.Execute(NavigationPageEnum.Menu);
            await AppSession.Until(() => AppSession.CurrentPage?.BindingContext is MenuPageViewModel menu && menu.Items != null && !menu.IsBusy);
            ((ViewModelBase)AppSession.CurrentPage.BindingContext).OnNavigateCommand.Execute(page);
            await AppSession.Until(() => AppSession.CurrentPage?.BindingContext is T vm && ready(vm) && !((ViewModelBase)(object)vm).IsBusy);
            return (T)AppSession.CurrentPage.BindingContext;
        }
    }
}
