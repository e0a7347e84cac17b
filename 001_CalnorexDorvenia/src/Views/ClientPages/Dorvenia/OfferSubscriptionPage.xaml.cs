/*
 * Snaps the quantity entry to a multiple of the item's modification step when it loses focus, and
 * attaches that focus handler only while the page is shown; nested loaders build row content for
 * the price and form-item templates.
 */
using System;
using Calnorex.Dorvenia.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Calnorex.Dorvenia.Views.ClientPages.Dorvenia
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OfferSubscriptionPage : ContentPage
    {
        public OfferSubscriptionPage()
        {
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Paired with the removal in OnDisappearing so that repeated appearances never stack
            // duplicate handlers.
            EntryQuantity.Unfocused += EntryQuantity_OnUnfocused;
        }

        protected override void OnDisappearing()
        {
            EntryQuantity.Unfocused -= EntryQuantity_OnUnfocused;
            base.OnDisappearing();
        }

        private void EntryQuantity_OnUnfocused(object sender, FocusEventArgs e)
        {
            var vm = (OfferSubscriptionViewModel)BindingContext;
            var step = vm.Item.Details.ModificationStep;
            // The quantity stays unchanged when there is no step, the step is not positive, the
            // text does not parse, or the value is already a multiple.
            if (step != null && (step.Value > 0 && double.TryParse(vm.Item.Quantity, out var currentValue) && currentValue % step.Value != 0))
            {
                // Rounds to the nearest whole number of steps, with ties going to even: step 5 and
                // quantity 12.5 give 2.5, which rounds to 2, so the quantity becomes 10.
                var coef = Math.Round(currentValue / step.Value, MidpointRounding.ToEven);
                // A quantity of at most half a step rounds to zero steps and becomes one step
                // instead, so 2 with step 5 gives 5.
                vm.Item.Quantity = coef == 0
                    ? $"{step.Value}"
                    : $"{coef * step.Value}";
            }
        }

        /// <summary>
        /// Price row of Item.Prices (OfferPriceWrapper): the template of CreatePriceTemplate.
        /// </summary>
        private sealed class PricesTemplate
        {
            internal OfferSubscriptionPage root;

            /// <summary>
            /// Each call builds new content from the owning page's price template.
            /// </summary>
            internal object LoadDataTemplate() => root.CreatePriceTemplate().CreateContent();
        }

        /// <summary>
        /// Form item of FormItems (FormViewWrapper): its CustomView, from CreateCustomViewTemplate.
        /// </summary>
        private sealed class FormItemsTemplate
        {
            internal OfferSubscriptionPage root;

            internal object LoadDataTemplate() => CreateCustomViewTemplate().CreateContent();
        }

        /// <summary>
        /// Final price row of Item.Prices (OfferPriceWrapper): the FinalPriceRowTemplate loader.
        /// </summary>
        private sealed class PriceDetailsTemplate
        {
            internal OfferSubscriptionPage root;

            internal object LoadDataTemplate() => new FinalPriceRowTemplate().LoadDataTemplate();
        }
    }
}
