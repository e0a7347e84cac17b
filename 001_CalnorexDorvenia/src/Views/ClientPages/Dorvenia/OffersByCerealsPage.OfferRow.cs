/*
 * Builds, in code, the view for one offer row in a list, and expects each row's BindingContext to
 * be an offer item. Each tap sends that item to a command on the page's own BindingContext. Title
 * and quantity share a header line, optional comments and alert text sit below it, and the price
 * and a subscribe button make up the footer. Colors come from dynamic resources, and a thin
 * separator ends each row. FindConverter supplies the converter that controls whether the comments
 * and alert labels are shown.
 */
using Plugin.CrossPlatformTintedImage.Abstractions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Calnorex.Dorvenia.Views.ClientPages.Dorvenia
{
    public partial class OffersByCerealsPage : ContentPage
    {
        private View CreateOfferItemView()
        {
            // The converter is looked up once per row and then shared by the comments and alert
            // visibility bindings.
            var emptyValueConverter = FindConverter("EmptyValueVisibilityValueConverter");

            var root = new StackLayout
            {
                Spacing = 0
            };

            var tap = new TapGestureRecognizer();
            // The source is the page, not the row, so this path reaches the command on the page's
            // BindingContext rather than a property of the offer item.
            tap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.OnSelectedItemCommand", source: this));
            // A "." path with no source passes the row's own BindingContext, which is the tapped
            // offer item, as the command parameter.
            tap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
            root.GestureRecognizers.Add(tap);

            var content = new StackLayout
            {
                Padding = new Thickness(10),
                Spacing = 0
            };

            var header = new StackLayout
            {
                Orientation = StackOrientation.Horizontal
            };

            var titleLabel = new Label
            {
                FontAttributes = FontAttributes.Bold,
                HorizontalOptions = LayoutOptions.Start
            };
            titleLabel.SetBinding(Label.TextProperty, new Binding("Title"));
            header.Children.Add(titleLabel);

            // EndAndExpand takes the leftover header width, which pushes the quantity to the right
            // edge opposite the title.
            var quantityLabel = new Label
            {
                FontAttributes = FontAttributes.Italic,
                HorizontalOptions = LayoutOptions.EndAndExpand,
                HorizontalTextAlignment = TextAlignment.End
            };
            quantityLabel.SetBinding(Label.TextProperty, new Binding("Quantity"));
            header.Children.Add(quantityLabel);

            content.Children.Add(header);

            var commentsLabel = new Label
            {
                HorizontalOptions = LayoutOptions.StartAndExpand
            };
            // Whether the label is shown comes from the converter applied to Comments, while its
            // text binds to the raw value.
            commentsLabel.SetBinding(IsVisibleProperty, new Binding("Comments", converter: emptyValueConverter));
            commentsLabel.SetBinding(Label.TextProperty, new Binding("Comments"));
            content.Children.Add(commentsLabel);

            var alertLabel = new Label
            {
                FontAttributes = FontAttributes.Italic
            };
            alertLabel.SetBinding(IsVisibleProperty, new Binding("Alert", converter: emptyValueConverter));
            alertLabel.SetBinding(Label.TextProperty, new Binding("Alert"));
            // A dynamic resource keeps the color in step if the ContractRedColor entry is replaced
            // at runtime, unlike a one-time lookup.
            alertLabel.SetDynamicResource(Label.TextColorProperty, "ContractRedColor");
            content.Children.Add(alertLabel);

            var footer = new StackLayout
            {
                Orientation = StackOrientation.Horizontal
            };

            var priceLabel = new Label
            {
                FontAttributes = FontAttributes.Bold | FontAttributes.Italic,
                FontSize = 18,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalOptions = LayoutOptions.Start
            };
            priceLabel.SetBinding(Label.TextProperty, new Binding("FormattedPrice"));
            priceLabel.SetDynamicResource(Label.TextColorProperty, "ContractRedColor");
            footer.Children.Add(priceLabel);

            var subscribeFrame = new Frame
            {
                CornerRadius = 5f,
                HasShadow = false,
                HeightRequest = 40,
                HorizontalOptions = LayoutOptions.End,
                Padding = new Thickness(0),
                VerticalOptions = LayoutOptions.End,
                WidthRequest = 40
            };
            subscribeFrame.SetDynamicResource(BackgroundColorProperty, "PictoButtonColor");
            // The 40 by 40 subscribe button appears only when the item's IsBottomSheetAvailable is
            // true.
            subscribeFrame.SetBinding(IsVisibleProperty, new Binding("IsBottomSheetAvailable"));

            var subscribeImage = new TintedImage
            {
                HorizontalOptions = LayoutOptions.Center,
                Source = "souscription",
                VerticalOptions = LayoutOptions.Center
            };
            subscribeImage.SetDynamicResource(TintedImage.TintColorProperty, "PictonOrangeColor");
            subscribeFrame.Content = subscribeImage;

            footer.Children.Add(subscribeFrame);
            content.Children.Add(footer);
            root.Children.Add(content);

            // The one-unit-high BoxView is the row divider, and its color comes from the
            // DepotColorMedium resource.
            var separator = new BoxView
            {
                HeightRequest = 1,
                Margin = new Thickness(0, 0, 0, 0)
            };
            separator.SetDynamicResource(BackgroundColorProperty, "DepotColorMedium");
            root.Children.Add(separator);

            return root;
        }

        private IValueConverter FindConverter(string key)
        {
            // Page resources are checked first, so a page entry overrides an application entry
            // with the same key; the "as" cast yields null if the entry is not a converter.
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value as IValueConverter;
            if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
                return value as IValueConverter;
            // Null is returned when neither dictionary has the key.
            return null;
        }
    }
}
