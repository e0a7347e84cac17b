/*
 * Builds the data template for one quotation card in code rather than XAML. Each card is a rounded
 * frame holding a circular image and a two-row grid: the label and date on the left, and the price
 * and variation on the right. Tapping the card runs a command on the nearest ancestor view model
 * and passes it the bound item. Colours and icons come from converters looked up by key in the
 * application resources, so those keys must be registered before any card is created.
 */
using Prism;
using Xamarin.Forms;
using Xamarin.Forms.Shapes;

using Calnorex.Dorvenia.ViewModels;

namespace Calnorex.Dorvenia
{
    public partial class App : PrismApplication
    {
        #region xaml manipulation

        /// <summary>
        /// The lambda runs each time the template is instantiated, so every card gets its own view
        /// tree and bindings; only the resource converters are shared.
        /// </summary>
        private DataTemplate LoadQuotationCardTemplate() => new DataTemplate(() =>
        {
            // The StackLayout is the root view returned at the end, with the frame as its only
            // child.
            var img = new StackLayout();
            var frame = new Frame
            {
                CornerRadius = 10,
                BackgroundColor = Color.White,
                BorderColor = Color.FromHex("#EEEEEE"),
                Margin = 5,
                Padding = 10,
            };
            var tap = new TapGestureRecognizer();
            // FindAncestorBindingContext walks up to the first binding context of type
            // ViewModelBase, so the command is looked up on the view model rather than on the
            // card's item.
            tap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("OnSelectedCardCommand", source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(ViewModelBase))));
            // Binding to "." passes the whole item as the command parameter.
            tap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
            frame.GestureRecognizers.Add(tap);

            // The auto-width column takes only the image's width, and the star column gives the
            // text the rest.
            var grid = new Grid()
            {
                ColumnDefinitions = new ColumnDefinitionCollection() { new ColumnDefinition { Width = new GridLength(1, GridUnitType.Auto) }, new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) } },
                ColumnSpacing = 10,
            };

            // The clip ellipse at (25, 25) with radius 25 fills the 50 by 50 request, so the image
            // is drawn as a circle; changing the size means changing the clip as well.
            var gridImage = new Image()
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                Aspect = Aspect.AspectFill,
                HeightRequest = 50,
                WidthRequest = 50,
                Clip = new EllipseGeometry { Center = new Point(25.0, 25.0), RadiusX = 25.0, RadiusY = 25.0 },
            };
            Grid.SetColumn(gridImage, 0);
            Grid.SetRow(gridImage, 0);
            // The resource indexer throws if the converter key is missing, and this happens when a
            // card is built.
            gridImage.SetBinding(Image.SourceProperty, new Binding("CodeMarche", converter: (IValueConverter)App.Current.Resources["QuotationCodeMarcheToImageConverter"]));
            grid.Children.Add(gridImage);


            // This 2x2 grid puts the label and date in column 0 and the price and variation in the
            // auto column 1; its two star rows share the height equally.
            var gridStackLayout = new Grid()
            {
                VerticalOptions = LayoutOptions.Center,
                ColumnDefinitions = new ColumnDefinitionCollection() { new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) }, new ColumnDefinition { Width = new GridLength(1, GridUnitType.Auto) } },
                RowDefinitions = new RowDefinitionCollection() { new RowDefinition { Height = new GridLength(1, GridUnitType.Star) }, new RowDefinition { Height = new GridLength(1, GridUnitType.Star) } },
                RowSpacing = 0,
            };
            Grid.SetColumn(gridStackLayout, 1);

            var gridLabel = new Label
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                FontAttributes = FontAttributes.Bold,
            };
            // No row is set, so the label stays in the default row 0.
            Grid.SetColumn(gridLabel, 0);
            gridLabel.SetBinding(Label.TextProperty, new Binding("ShortLabel"));
            gridStackLayout.Children.Add(gridLabel);

            var gridLabel2 = new Label
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                FontAttributes = FontAttributes.Italic,
            };
            Grid.SetColumn(gridLabel2, 0);
            Grid.SetRow(gridLabel2, 1);
            gridLabel2.SetBinding(Label.TextProperty, new Binding("DateLabel"));
            gridStackLayout.Children.Add(gridLabel2);

            var gridLabelPrice = new Label
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.EndAndExpand,
                FontAttributes = FontAttributes.Bold,
            };
            Grid.SetColumn(gridLabelPrice, 1);
            gridLabelPrice.SetBinding(Label.TextProperty, new Binding("FormattedPrice"));
            // The same converter sets the price colour, the icon tint and the variation text
            // colour, so all three match for a given Variation value.
            gridLabelPrice.SetBinding(Label.TextColorProperty, new Binding("Variation", converter: (IValueConverter)App.Current.Resources["QuotationVariationColorConverter"]));
            gridStackLayout.Children.Add(gridLabelPrice);


            var gridStackLayoutVariation = new StackLayout
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.EndAndExpand,
                Orientation = StackOrientation.Horizontal,
            };
            Grid.SetColumn(gridStackLayoutVariation, 1);
            Grid.SetRow(gridStackLayoutVariation, 1);

            // TintedImage is used so the icon can be recoloured through TintColor.
            var gridLabelVariationImage = new Plugin.CrossPlatformTintedImage.Abstractions.TintedImage()
            {
                VerticalOptions = LayoutOptions.Center,

            };
            gridLabelVariationImage.SetBinding(Image.SourceProperty, new Binding("Variation", converter: (IValueConverter)App.Current.Resources["QuotationVariationImageConverter"]));
            gridLabelVariationImage.SetBinding(Plugin.CrossPlatformTintedImage.Abstractions.TintedImage.TintColorProperty, new Binding("Variation", converter: (IValueConverter)App.Current.Resources["QuotationVariationColorConverter"]));
            gridStackLayoutVariation.Children.Add(gridLabelVariationImage);

            var gridLabelVariation = new Label
            {
                VerticalOptions = LayoutOptions.Center,
            };
            gridLabelVariation.SetBinding(Label.TextProperty, new Binding("FormattedVariation"));
            gridLabelVariation.SetBinding(Label.TextColorProperty, new Binding("Variation", converter: (IValueConverter)App.Current.Resources["QuotationVariationColorConverter"]));
            gridStackLayoutVariation.Children.Add(gridLabelVariation);

            // The variation group fills row 1, column 1 of the inner grid.
            gridStackLayout.Children.Add(gridStackLayoutVariation);

            grid.Children.Add(gridStackLayout);

            frame.Content = grid;

            img.Children.Add(frame);
            return img;
        });


        #endregion
    }
}
