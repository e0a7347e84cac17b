/*
 * Builds, in code, the view tree for a final-price row: a bold caption shown alone, or a
 * two-column grid pairing the same caption with a framed numeric price entry and a hint line.
 * Every value comes from bindings on the inherited binding context. Converters are looked up by
 * key in the application resources while the tree is built.
 */
using Xamarin.Forms;

namespace Calnorex.Dorvenia.Views.ClientPages.Dorvenia
{
    public partial class OfferSubscriptionPage : ContentPage
    {
        private sealed class FinalPriceRowTemplate
        {
            /// <summary>
            /// Creates a new tree on each call, so each row gets its own controls; the caller
            /// receives it typed as object.
            /// </summary>
            internal object LoadDataTemplate()
            {
                var grid = new Grid();

                var label = new Label();
                label.FontAttributes = FontAttributes.Bold;
                // Visibility goes through the converter found under that key; if none is found,
                // the binding gets a null converter and passes the bool on unchanged.
                label.SetBinding(VisualElement.IsVisibleProperty,
                    new Binding("IsFinalPriceEntryVisible", converter: FindConverter("ReverseBoolConverter")));
                label.Margin = new Thickness(0.0, 0.0, 10.0, 0.0);
                label.SetBinding(Label.TextProperty, new Binding("FormattedFinalePriceLabel"));
                label.VerticalOptions = LayoutOptions.Start;
                // Neither child of the outer grid sets a row or column, so this label and
                // priceGrid share its single cell and only their visibility bindings keep them
                // from overlapping.
                grid.Children.Add(label);

                var priceGrid = new Grid();
                // The two star columns split the width left after column spacing into equal
                // halves.
                priceGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                priceGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                priceGrid.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsFinalPriceEntryVisible"));

                var label2 = new Label();
                label2.FontAttributes = FontAttributes.Bold;
                label2.Margin = new Thickness(0.0, 0.0, 10.0, 0.0);
                label2.SetBinding(Label.TextProperty, new Binding("FormattedFinalePriceLabel"));
                label2.VerticalOptions = LayoutOptions.Start;
                priceGrid.Children.Add(label2);

                var stackLayout2 = new StackLayout();
                // Column 1 places the entry and hint beside label2, which stays in the default
                // column 0.
                Grid.SetColumn(stackLayout2, 1);
                stackLayout2.Spacing = 0;

                var frame = new Frame();
                // The border color follows IsFinalPriceMissing through the converter found under
                // that key.
                frame.SetBinding(Frame.BorderColorProperty,
                    new Binding("IsFinalPriceMissing", converter: FindConverter("MissingRequiredValueBorderColorValueConverter")));
                // SetDynamicResource keeps the style tied to the resource key, so replacing that
                // resource later restyles the frame.
                frame.SetDynamicResource(VisualElement.StyleProperty, "EntryFrame");

                var stackLayout = new StackLayout();
                stackLayout.Orientation = StackOrientation.Horizontal;
                stackLayout.Padding = new Thickness(5.0, 0.0);
                stackLayout.Spacing = 0;

                var entryView = new Entry();
                entryView.HorizontalOptions = LayoutOptions.FillAndExpand;
                entryView.HorizontalTextAlignment = TextAlignment.End;
                entryView.SetBinding(VisualElement.IsEnabledProperty, new Binding("IsFinalPriceEnabled"));
                // The numeric keyboard only changes the on-screen keyboard; the text still reaches
                // FinalPrice through the binding.
                entryView.Keyboard = Keyboard.Numeric;
                entryView.SetBinding(Entry.TextProperty, new Binding("FinalPrice"));
                entryView.VerticalOptions = LayoutOptions.Center;
                stackLayout.Children.Add(entryView);

                var label3 = new Label();
                label3.BackgroundColor = Color.White;
                label3.FontAttributes = FontAttributes.Bold;
                label3.HorizontalOptions = LayoutOptions.End;
                label3.Margin = new Thickness(2.0);
                label3.Text = "€/T";
                label3.SetDynamicResource(Label.TextColorProperty, "PrimaryTextColorMedium");
                label3.VerticalOptions = LayoutOptions.FillAndExpand;
                label3.VerticalTextAlignment = TextAlignment.Center;
                stackLayout.Children.Add(label3);

                frame.Content = stackLayout;
                stackLayout2.Children.Add(frame);

                var label4 = new Label();
                label4.FontAttributes = FontAttributes.Italic;
                label4.FontSize = 14;
                label4.HorizontalOptions = LayoutOptions.StartAndExpand;
                // The hint and the entry's IsEnabled share IsFinalPriceEnabled, so the hint shows
                // only while the price is editable.
                label4.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsFinalPriceEnabled"));
                label4.Margin = new Thickness(5.0, 0.0);
                label4.SetBinding(Label.TextProperty, new Binding("FormattedMinMaxPrice"));
                label4.SetDynamicResource(Label.TextColorProperty, "PrimaryTextColorMedium");
                stackLayout2.Children.Add(label4);

                priceGrid.Children.Add(stackLayout2);
                grid.Children.Add(priceGrid);

                return grid;
            }

            /// <summary>
            /// Returns null when there is no current application, when the key is missing, or when
            /// the stored value is not an IValueConverter.
            /// </summary>
            private static IValueConverter FindConverter(string key)
            {
                return Application.Current != null && Application.Current.Resources.TryGetValue(key, out var value)
                    ? value as IValueConverter
                    : null;
            }
        }
    }
}
