/*
 * Builds, in code, the view for one delivery entry: a bold two-part heading with weights on its
 * right, an optional italic line with a price, a date, a horizontal strip of quality values, an
 * optional comment, an optional third line and a separator. Text, colours and most visibility come
 * from bindings on the row's own binding context. The date's visibility instead follows the page
 * registered under the name currentPage. Converters and colours are fetched through FindResource,
 * and the same root is handed to the nested quality value template before it is wrapped in a
 * DataTemplate.
 */
using Calnorex.Dorvenia.Views.CustomViews;
using Xamarin.Forms;

namespace Calnorex.Dorvenia.Views.ClientPages.Dorvenia
{
    public partial class DeliveriesAgriPage : ContentPage
    {
        private sealed partial class DeliveryGroupTemplate
        {
            internal sealed partial class DeliveryTemplate
            {
                /// <summary>
                /// Returns object so it fits the Func&lt;object&gt; a DataTemplate takes, as done
                /// for the quality values below; each call builds a fresh tree, so every rendered
                /// item gets its own controls and bindings.
                /// </summary>
                internal object LoadDataTemplate()
                {
                    var rowLayout = new StackLayout
                    {
                        Padding = new Thickness(10d, 7d),
                        Spacing = 0d
                    };

                    // A star column beside an auto column lets the weights keep their natural
                    // width while the heading labels take whatever space is left.
                    var firstRowGrid = new Grid
                    {
                        ColumnDefinitions = new ColumnDefinitionCollection
                        {
                            new ColumnDefinition { Width = GridLength.Star },
                            new ColumnDefinition { Width = GridLength.Auto }
                        },
                        ColumnSpacing = 5d
                    };

                    var firstRowLabels = new StackLayout
                    {
                        Orientation = StackOrientation.Horizontal,
                        Spacing = 1d
                    };
                    Grid.SetColumn(firstRowLabels, 0);

                    var firstRowFirstLabel = new Label
                    {
                        FontAttributes = FontAttributes.Bold,
                        LineBreakMode = LineBreakMode.TailTruncation,
                        VerticalOptions = LayoutOptions.Center
                    };
                    // Both heading parts bind their colour to the same FirstRowColor value; the
                    // dash between them has no colour binding and keeps the default text colour.
                    firstRowFirstLabel.SetBinding(Label.TextProperty, new Binding("FirstRowFirstLabel"));
                    firstRowFirstLabel.SetBinding(Label.TextColorProperty, new Binding("FirstRowColor"));
                    firstRowLabels.Children.Add(firstRowFirstLabel);

                    var dashLabel = new Label
                    {
                        FontAttributes = FontAttributes.Bold,
                        Text = "-",
                        VerticalOptions = LayoutOptions.Center
                    };
                    firstRowLabels.Children.Add(dashLabel);

                    var firstRowSecondLabel = new Label
                    {
                        FontAttributes = FontAttributes.Bold,
                        LineBreakMode = LineBreakMode.TailTruncation,
                        VerticalOptions = LayoutOptions.Center
                    };
                    firstRowSecondLabel.SetBinding(Label.TextProperty, new Binding("FirstRowSecondLabel"));
                    firstRowSecondLabel.SetBinding(Label.TextColorProperty, new Binding("FirstRowColor"));
                    firstRowLabels.Children.Add(firstRowSecondLabel);
                    // The heading stack goes into column 0 of the grid, set above, so long text
                    // truncates at the tail instead of pushing the weights out.
                    firstRowGrid.Children.Add(firstRowLabels);

                    var weightsLabel = new Label
                    {
                        FontAttributes = FontAttributes.Italic,
                        HorizontalOptions = LayoutOptions.End,
                        VerticalOptions = LayoutOptions.Center
                    };
                    Grid.SetColumn(weightsLabel, 1);
                    weightsLabel.SetBinding(Label.TextProperty, new Binding("FormattedWeights"));
                    firstRowGrid.Children.Add(weightsLabel);
                    rowLayout.Children.Add(firstRowGrid);

                    var secondRowGrid = new Grid
                    {
                        ColumnDefinitions = new ColumnDefinitionCollection
                        {
                            new ColumnDefinition { Width = GridLength.Star },
                            new ColumnDefinition { Width = GridLength.Auto }
                        },
                        ColumnSpacing = 5d
                    };

                    // A vertical stack in column 0, so the price in column 1 can sit at its bottom
                    // edge through VerticalOptions End.
                    var secondRowLabels = new StackLayout
                    {
                        Spacing = 0d
                    };
                    Grid.SetColumn(secondRowLabels, 0);

                    var secondRowLabel = new Label
                    {
                        FontAttributes = FontAttributes.Italic,
                        LineBreakMode = LineBreakMode.TailTruncation,
                        VerticalOptions = LayoutOptions.Center
                    };
                    // Visibility and text bind the same path, so the
                    // EmptyValueVisibilityValueConverter decides from the value itself whether
                    // this line takes any space. The cast assumes that resource is an
                    // IValueConverter.
                    secondRowLabel.SetBinding(VisualElement.IsVisibleProperty,
                        new Binding("SecondRowLabel", converter: (IValueConverter)FindResource("EmptyValueVisibilityValueConverter")));
                    secondRowLabel.SetBinding(Label.TextProperty, new Binding("SecondRowLabel"));
                    secondRowLabels.Children.Add(secondRowLabel);
                    secondRowGrid.Children.Add(secondRowLabels);

                    var priceLabel = new Label
                    {
                        FontAttributes = FontAttributes.Italic,
                        HorizontalOptions = LayoutOptions.End,
                        TextColor = (Color)FindResource("PictonBlueColor"),
                        VerticalOptions = LayoutOptions.End
                    };
                    Grid.SetColumn(priceLabel, 1);
                    priceLabel.SetBinding(Label.TextProperty, new Binding("FormattedPrice"));
                    secondRowGrid.Children.Add(priceLabel);
                    rowLayout.Children.Add(secondRowGrid);

                    var dateLabel = new Label
                    {
                        FontAttributes = FontAttributes.Italic,
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        VerticalOptions = LayoutOptions.Center
                    };
                    // Unlike the other bindings, this one uses the page found by name as its
                    // source, so the path goes through the page's BindingContext. With
                    // ReverseBoolConverter, the date shows only when FilterByDate is false, for
                    // example when rows are not already grouped by date.
                    dateLabel.SetBinding(VisualElement.IsVisibleProperty,
                        new Binding("BindingContext.FilterByDate",
                            converter: (IValueConverter)FindResource("ReverseBoolConverter"),
                            source: root.FindByName<Page>("currentPage")));
                    dateLabel.SetBinding(Label.TextProperty, new Binding("FormattedShortDate"));
                    rowLayout.Children.Add(dateLabel);

                    var qualityValuesLayout = new StackLayout
                    {
                        Orientation = StackOrientation.Horizontal
                    };
                    qualityValuesLayout.SetBinding(BindableLayout.ItemsSourceProperty, new Binding("QualityValues"));
                    // root must be assigned before the DataTemplate below is created, because that
                    // template only calls LoadDataTemplate later, once per entry in QualityValues.
                    var qualityValueTemplate = new QualityValueTemplate();
                    qualityValueTemplate.root = root;
                    BindableLayout.SetItemTemplate(qualityValuesLayout, new DataTemplate(qualityValueTemplate.LoadDataTemplate));
                    rowLayout.Children.Add(qualityValuesLayout);

                    var qualityCommentLabel = new Label
                    {
                        FontAttributes = FontAttributes.Italic,
                        FontSize = 12d,
                        HorizontalOptions = LayoutOptions.StartAndExpand,
                        TextColor = (Color)FindResource("PrimaryTextColor")
                    };
                    // Like the second-row line, this comment is shown or hidden by passing its own
                    // text through the EmptyValueVisibilityValueConverter.
                    qualityCommentLabel.SetBinding(VisualElement.IsVisibleProperty,
                        new Binding("CommentObsQualite", converter: (IValueConverter)FindResource("EmptyValueVisibilityValueConverter")));
                    qualityCommentLabel.SetBinding(Label.TextProperty, new Binding("CommentObsQualite"));
                    rowLayout.Children.Add(qualityCommentLabel);

                    var thirdRowLabel = new Label
                    {
                        FontAttributes = FontAttributes.Italic,
                        LineBreakMode = LineBreakMode.TailTruncation,
                        VerticalOptions = LayoutOptions.Center
                    };
                    thirdRowLabel.SetBinding(VisualElement.IsVisibleProperty,
                        new Binding("ThirdRowLabel", converter: (IValueConverter)FindResource("EmptyValueVisibilityValueConverter")));
                    thirdRowLabel.SetBinding(Label.TextProperty, new Binding("ThirdRowLabel"));
                    rowLayout.Children.Add(thirdRowLabel);

                    // The row content and the separator are both placed in the single default cell
                    // of this grid, so they overlap rather than stack; the separator's own layout
                    // determines where it is drawn.
                    var rootGrid = new Grid();
                    rootGrid.Children.Add(rowLayout);

                    var separator = new SeparatorView();
                    // The separator is hidden for the item whose IsLastItem is true, so no line is
                    // drawn after the final delivery.
                    separator.SetBinding(VisualElement.IsVisibleProperty,
                        new Binding("IsLastItem", converter: (IValueConverter)FindResource("ReverseBoolConverter")));
                    rootGrid.Children.Add(separator);

                    return rootGrid;
                }

                /// <summary>
                /// Looks the key up in root.Resources first, so a resource defined there takes
                /// precedence over an application-wide one with the same key.
                /// </summary>
                private object FindResource(string key)
                {
                    // A null root.Resources skips the local lookup instead of failing, and the
                    // application dictionary is used directly.
                    if (root.Resources != null && root.Resources.TryGetValue(key, out var value))
                        return value;
                    // The application indexer is used without a check, so a key found in neither
                    // dictionary is not caught here and fails inside the template.
                    return Application.Current.Resources[key];
                }
            }
        }
    }
}
