/*
 * Builds the view for one group of offers in code: a thin spacer, a tappable header with the
 * group's title, optional description, item count and arrow, and below it a layout that renders
 * the group's items. Header values bind to the group's Key, while the tap command comes from the
 * page's binding context. The page and the converters are resolved at build time through
 * FindByName and FindResource, which both search parentValues. Resources not found there fall back
 * to the application dictionary.
 */
using System.Linq;
using Plugin.CrossPlatformTintedImage.Abstractions;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Calnorex.Dorvenia.Views.ClientPages.Dorvenia
{
    public partial class OffersByCerealsPage : ContentPage
    {
        private sealed partial class GroupHeaderTemplate
        {
            internal object LoadDataTemplate()
            {
                var groupLayout = new StackLayout();

                groupLayout.Children.Add(new BoxView { HeightRequest = 2d });

                var header = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    Padding = new Thickness(10d, 15d)
                };
                // A dynamic resource is used, so the colour follows later changes to the
                // "DepotColorMedium" entry instead of being fixed when the template is built.
                header.SetDynamicResource(VisualElement.BackgroundColorProperty, "DepotColorMedium");
                Grid.SetRow(header, 0);

                var expandTap = new TapGestureRecognizer();
                // The binding's source is the element named "ContentPage", so the command is read
                // from that page's BindingContext rather than from the group this header is bound
                // to.
                expandTap.SetBinding(TapGestureRecognizer.CommandProperty,
                    new Binding("BindingContext.OnExpandCommand", source: FindByName("ContentPage")));
                // The path "." passes the whole group object as the command parameter, which tells
                // the shared command which group was tapped.
                expandTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
                header.GestureRecognizers.Add(expandTap);

                var titleLayout = new StackLayout
                {
                    HorizontalOptions = LayoutOptions.StartAndExpand,
                    Spacing = 0d,
                    VerticalOptions = LayoutOptions.Center
                };

                var titleLabel = new Label { FontAttributes = FontAttributes.Bold };
                titleLabel.SetBinding(Label.TextProperty, new Binding("Key.Title"));
                titleLabel.SetDynamicResource(Label.TextColorProperty, "DepotColorDark");
                titleLayout.Children.Add(titleLabel);

                var descriptionLabel = new Label { FontAttributes = FontAttributes.Italic };
                // Visibility is derived from Key.Description through the
                // EmptyValueVisibilityValueConverter resource, while the text itself is bound
                // separately below.
                descriptionLabel.SetBinding(VisualElement.IsVisibleProperty,
                    new Binding("Key.Description",
                        converter: (IValueConverter)FindResource("EmptyValueVisibilityValueConverter")));
                descriptionLabel.SetBinding(Label.TextProperty, new Binding("Key.Description"));
                descriptionLabel.SetDynamicResource(Label.TextColorProperty, "DepotColorDark");
                titleLayout.Children.Add(descriptionLabel);

                header.Children.Add(titleLayout);

                var countFrame = new Frame
                {
                    CornerRadius = 12f,
                    HorizontalOptions = LayoutOptions.End,
                    Margin = new Thickness(5d),
                    Padding = new Thickness(8d, 2d),
                    VerticalOptions = LayoutOptions.Center
                };
                countFrame.SetDynamicResource(VisualElement.BackgroundColorProperty, "DepotColorMedium");
                countFrame.SetDynamicResource(Frame.BorderColorProperty, "DepotColorDark");

                var countLabel = new Label
                {
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center
                };
                countLabel.SetBinding(Label.TextProperty, new Binding("Key.ItemsCount"));
                countLabel.SetDynamicResource(Label.TextColorProperty, "DepotColorDark");
                countFrame.Content = countLabel;

                header.Children.Add(countFrame);

                var arrowImage = new TintedImage
                {
                    HorizontalOptions = LayoutOptions.End,
                    Margin = new Thickness(0d, 10d),
                    Source = (ImageSource)new ImageSourceConverter().ConvertFromInvariantString("expand"),
                    VerticalOptions = LayoutOptions.Center
                };
                // Rotation is derived from Key.IsCollapsed through BoolToArrowConverter, so the
                // arrow turns whenever the group's collapsed flag changes.
                arrowImage.SetBinding(VisualElement.RotationProperty,
                    new Binding("Key.IsCollapsed",
                        converter: (IValueConverter)FindResource("BoolToArrowConverter")));
                arrowImage.SetDynamicResource(TintedImage.TintColorProperty, "DepotColorDark");

                header.Children.Add(arrowImage);
                groupLayout.Children.Add(header);

                // The items layout starts visible only when running on iOS. On other platforms it
                // starts hidden.
                var itemsLayout = new StackLayout
                {
                    IsVisible = Device.RuntimePlatform == Device.iOS
                };
                // The item template selector is looked up by resource key, so each item's template
                // is chosen by whatever "DataTemplateSelector" currently holds.
                itemsLayout.SetDynamicResource(BindableLayout.ItemTemplateSelectorProperty, "DataTemplateSelector");
                // The group object itself is the items source. It is enumerated to produce the
                // rows, while its Key carries the header data.
                itemsLayout.SetBinding(BindableLayout.ItemsSourceProperty, new Binding("."));

                groupLayout.Children.Add(itemsLayout);
                return groupLayout;
            }

            private object FindByName(string name)
            {
                // Entries in parentValues that are not BindableObject are skipped. The first name
                // scope that knows the name wins, in parentValues order.
                foreach (var parent in parentValues.OfType<BindableObject>())
                {
                    var element = NameScope.GetNameScope(parent)?.FindByName(name);
                    if (element != null)
                        return element;
                }

                // If no scope has the name, null is returned, and the command binding then has a
                // null source.
                return null;
            }

            private object FindResource(string key)
            {
                foreach (var parent in parentValues.OfType<VisualElement>())
                {
                    // A VisualElement with no Resources dictionary is passed over. The first
                    // element holding the key wins.
                    if (parent.Resources != null && parent.Resources.TryGetValue(key, out var value))
                        return value;
                }

                // Application-level resources are checked only after every parent has missed. A
                // key found nowhere yields null.
                if (Application.Current?.Resources != null
                    && Application.Current.Resources.TryGetValue(key, out var appValue))
                    return appValue;

                return null;
            }
        }
    }
}
