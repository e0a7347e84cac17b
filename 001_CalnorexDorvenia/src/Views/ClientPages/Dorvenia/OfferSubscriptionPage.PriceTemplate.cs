/*
 * Builds the page's price display template and supports XAML loading. The template factory
 * creates, for each item, a stack with a two-column grid for the price and the base price and,
 * below it, a complement line, all bound to the item's Entity properties. Visibility converters
 * are looked up by key, first in the page resources and then in the application resources.
 */
using Xamarin.Forms;

namespace Calnorex.Dorvenia.Views.ClientPages.Dorvenia
{
    public partial class OfferSubscriptionPage : ContentPage
    {
        private void __InitComponentRuntime() {
            // Loading the XAML must come first, because the named Entry exists only after the
            // markup has built the tree.
            global::Xamarin.Forms.Xaml.Extensions.LoadFromXaml(this, typeof(global::Calnorex.Dorvenia.Views.ClientPages.Dorvenia.OfferSubscriptionPage));
            EntryQuantity = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Entry>(this, "EntryQuantity");
        }

        private DataTemplate CreatePriceTemplate()
        {
            // The factory runs once for each rendered item, so every item gets its own labels and
            // its own converter lookup.
            return new DataTemplate(() =>
            {
                var root = new StackLayout();

                // The star column takes the width the Auto column leaves, so the price label wraps
                // while the base price keeps its natural width.
                var priceGrid = new Grid
                {
                    ColumnDefinitions =
                    {
                        new ColumnDefinition { Width = GridLength.Star },
                        new ColumnDefinition { Width = GridLength.Auto }
                    }
                };

                var priceLabel = new Label
                {
                    HorizontalTextAlignment = TextAlignment.End,
                    LineBreakMode = LineBreakMode.WordWrap,
                    VerticalTextAlignment = TextAlignment.Start
                };
                Grid.SetColumn(priceLabel, 0);
                priceLabel.SetBinding(Label.TextProperty, "Entity.PriceLabel");
                priceLabel.SetDynamicResource(Label.TextColorProperty, "PrimaryTextColorMedium");
                priceGrid.Children.Add(priceLabel);

                var basePriceLabel = new Label
                {
                    FontSize = 18,
                    LineBreakMode = LineBreakMode.NoWrap,
                    VerticalOptions = LayoutOptions.Start,
                    VerticalTextAlignment = TextAlignment.Start
                };
                Grid.SetColumn(basePriceLabel, 1);
                basePriceLabel.SetBinding(VisualElement.IsVisibleProperty,
                    new Binding("Entity.BasePriceLabel", converter: GetConverter("EmptyValueVisibilityValueConverter")));
                basePriceLabel.SetBinding(Label.TextProperty,
                    new Binding("Entity.BasePriceLabel", stringFormat: ": {0}"));
                basePriceLabel.SetDynamicResource(Label.TextColorProperty, "PrimaryTextColorMedium");
                priceGrid.Children.Add(basePriceLabel);

                root.Children.Add(priceGrid);

                var complementLabel = new Label
                {
                    HorizontalOptions = LayoutOptions.End
                };
                complementLabel.SetBinding(VisualElement.IsVisibleProperty,
                    new Binding("Entity.PriceLabelComplement", converter: GetConverter("EmptyValueVisibilityValueConverter")));
                complementLabel.SetBinding(Label.TextProperty, "Entity.PriceLabelComplement");
                complementLabel.SetDynamicResource(Label.TextColorProperty, "PrimaryTextColorMedium");
                root.Children.Add(complementLabel);

                return root;
            });
        }

        private IValueConverter GetConverter(string key)
        {
            // Page resources win over application resources for the same key. A value found but
            // not an IValueConverter yields null, and the application resources are then not
            // checked.
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value as IValueConverter;

            if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
                return value as IValueConverter;

            // Reached when neither dictionary holds the key, or when there is no current
            // Application or its Resources are null.
            return null;
        }
    }
}
