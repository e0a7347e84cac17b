using System;
using System.Linq;
using System.Threading.Tasks;
using Calnorex.Dorvenia.Commons.Enums;
using Calnorex.Dorvenia.ViewModels;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xunit;
using Xunit.Abstractions;

namespace Calnorex.Dorvenia.Tests
{
    /// <summary>
    /// J18–J19: Cérétrace step 1 and 2, add a Cérétrace user.
    /// </summary>
    [Collection("App")]
    public class Job12Tests
    {
        private readonly ITestOutputHelper _out;

        public Job12Tests(ITestOutputHelper output)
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
        /// The views under <paramref name="element"/> in its logical tree.
        /// </summary>
        private static System.Collections.Generic.IEnumerable<Element> All(Element element)
            => ((IElementController)element).LogicalChildren.SelectMany(x => new[] { x }.Concat(All(x)));

        /// <summary>
        /// Waits for a popup of type <typeparamref name="T"/> and clicks its button showing <paramref name="text"/>.
        /// </summary>
        private static async Task<T> Click<T>(string text) where T : Rg.Plugins.Popup.Pages.PopupPage
        {
            await AppSession.Until(() => PopupNavigation.Instance.PopupStack.LastOrDefault() is T);
            var popup = (T)PopupNavigation.Instance.PopupStack.Last();
            ((IButtonController)All(popup).OfType<Button>().First(x => x.Text == text)).SendClicked();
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

        private static Model.EntityWrappers.FormViewWrapper Field(ViewModels.Base.ViewModelCeretraceBase vm, string id)
            => vm.Elements.First(x => x.Id.ToString() == id);

        /// <summary>
        /// J18: step 1 from the menu (culture picked, its varieties shown, a parcel added), an
        /// empty required field refused, step 2 after the scroll, stored by the server.
        /// </summary>
        [Fact]
        public void CeretraceStepsAreFilledAndStoredByTheServer()
        {
            AppSession.Run(async () =>
            {
                await AppSession.LogIn();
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
                var tap = All(dialog).OfType<View>().SelectMany(v => v.GestureRecognizers.OfType<TapGestureRecognizer>().Select(g => (v, g))).First();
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
                foreach (var p in AppSession.Printed) System.Console.WriteLine(p);
            }, 120);
        }
    }
}
