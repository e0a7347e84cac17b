using Calnorex.Dorvenia.ViewModels;
using Calnorex.Dorvenia.Views.CustomViews;
using Prism;
using Xamarin.Forms;

namespace Calnorex.Dorvenia
{
    /// <summary>
    /// Loaders of the home card templates that App.InitializeComponent registers; the quotation
    /// card is App.QuotationCardTemplate's LoadQuotationCardTemplate, the generic card
    /// App.GenericCardTemplate's GenericHomeTemplate.
    /// </summary>
    public partial class App : PrismApplication
    {
        /// <summary>
        /// Home quotation card (QuotationEntityWrapper): built by LoadQuotationCardTemplate.
        /// </summary>
        private sealed class QuotationHomeTemplate
        {
            internal object[] parentValues;

            internal App root;

            internal object LoadDataTemplate() => root.LoadQuotationCardTemplate().CreateContent();
        }

        /// <summary>
        /// Market information card (CardEntityWrapper): image, title, date and description; a tap
        /// opens the market information tab on the card.
        /// </summary>
        private sealed class MarketTemplate
        {
            internal object[] parentValues;

            internal App root;

            internal object LoadDataTemplate()
            {
                var image = new Image { Aspect = Aspect.AspectFill, HeightRequest = 120d };
                image.SetBinding(Image.SourceProperty, new Binding("ImageSource"));

                var title = new Label { FontAttributes = FontAttributes.Bold, LineBreakMode = LineBreakMode.TailTruncation };
                title.SetBinding(Label.TextProperty, new Binding("Title"));
                title.SetDynamicResource(Label.TextColorProperty, "PrimaryTextColor");

                var date = new Label { FontAttributes = FontAttributes.Italic, FontSize = 12d };
                date.SetBinding(Label.TextProperty, new Binding("Date", stringFormat: "{0:dd/MM/yyyy}"));
                date.SetDynamicResource(Label.TextColorProperty, "PrimaryTextColorMedium");

                var description = new Label { MaxLines = 2, LineBreakMode = LineBreakMode.TailTruncation };
                description.SetBinding(Label.TextProperty, new Binding("Description"));
                description.SetDynamicResource(Label.TextColorProperty, "PrimaryTextColorMedium");

                var tap = new TapGestureRecognizer();
                tap.SetBinding(TapGestureRecognizer.CommandProperty,
                    new Binding("GoToMarketInformationPageCommand", source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(ViewModelBase))));

                var frame = new Frame
                {
                    BackgroundColor = Color.White,
                    BorderColor = Color.FromHex("#EEEEEE"),
                    CornerRadius = 10f,
                    Padding = new Thickness(10d),
                    Content = new StackLayout { Spacing = 5d, Children = { image, title, date, description } },
                };
                frame.GestureRecognizers.Add(tap);
                return new StackLayout { Children = { frame } };
            }
        }

        /// <summary>
        /// Contract, delivery, summary, operation and margin card (CardEntityWrapper): type image,
        /// title and the card's label rows (CreateThreeColumnRowTemplate, moved from
        /// App.ForeignLifecycle); a tap opens the card's page.
        /// </summary>
        private sealed class SummaryContractDeliveryTemplate
        {
            internal object[] parentValues;

            internal App root;

            internal object LoadDataTemplate()
            {
                var image = new Plugin.CrossPlatformTintedImage.Abstractions.TintedImage { HeightRequest = 30d, WidthRequest = 30d, VerticalOptions = LayoutOptions.Center };
                image.SetBinding(Image.SourceProperty, new Binding("Type", converter: (IValueConverter)Application.Current.Resources["CardTypeToImageConverter"]));
                image.SetDynamicResource(Plugin.CrossPlatformTintedImage.Abstractions.TintedImage.TintColorProperty, "PrimaryColor");

                var title = new Label { FontAttributes = FontAttributes.Bold, FontSize = 18d, VerticalOptions = LayoutOptions.Center };
                title.SetBinding(Label.TextProperty, new Binding("Title"));
                title.SetDynamicResource(Label.TextColorProperty, "PrimaryTextColor");

                var labels = new StackLayout { Spacing = 2d };
                labels.SetBinding(BindableLayout.ItemsSourceProperty, new Binding("Labels"));
                BindableLayout.SetItemTemplate(labels, root.CreateThreeColumnRowTemplate());

                var tap = new TapGestureRecognizer();
                tap.SetBinding(TapGestureRecognizer.CommandProperty,
                    new Binding("OnSelectedCardCommand", source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(ViewModelBase))));
                tap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));

                var frame = new Frame
                {
                    BackgroundColor = Color.White,
                    BorderColor = Color.FromHex("#EEEEEE"),
                    CornerRadius = 10f,
                    Padding = new Thickness(10d),
                    Content = new StackLayout
                    {
                        Children =
                        {
                            new StackLayout { Orientation = StackOrientation.Horizontal, Spacing = 10d, Children = { image, title } },
                            labels,
                        },
                    },
                };
                frame.GestureRecognizers.Add(tap);
                return new StackLayout { Children = { frame } };
            }
        }

        private DataTemplate CreateThreeColumnRowTemplate()
        {
            return new DataTemplate(() =>
            {
                var firstLabel = new Label
                {
                    FontAttributes = FontAttributes.Bold,
                    HorizontalOptions = LayoutOptions.Start,
                    HorizontalTextAlignment = TextAlignment.Start
                };
                Grid.SetColumn(firstLabel, 0);
                firstLabel.SetBinding(Label.TextProperty, "FirstProperty");

                var secondLabel = new Label
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    HorizontalTextAlignment = TextAlignment.Start,
                    LineBreakMode = LineBreakMode.TailTruncation
                };
                Grid.SetColumn(secondLabel, 1);
                secondLabel.SetBinding(Label.TextProperty, "SecondProperty");

                var thirdLabel = new Label
                {
                    HorizontalOptions = LayoutOptions.EndAndExpand,
                    HorizontalTextAlignment = TextAlignment.End
                };
                Grid.SetColumn(thirdLabel, 2);
                thirdLabel.SetBinding(Label.TextProperty, "ThirdProperty");

                // The first column is fixed at 60 units, the third sizes to its text, and the
                // middle takes the remaining width, truncating its tail when space runs short.
                var grid = new Grid
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Padding = new Thickness(0, 5),
                    ColumnDefinitions =
                    {
                        new ColumnDefinition { Width = new GridLength(60) },
                        new ColumnDefinition { Width = GridLength.Star },
                        new ColumnDefinition { Width = GridLength.Auto }
                    }
                };
                grid.Children.Add(firstLabel);
                grid.Children.Add(secondLabel);
                grid.Children.Add(thirdLabel);

                var separator = new SeparatorView();
                // The separator hides on the last row: IsLastItem true is inverted to IsVisible
                // false. The converter is read from Resources when the template is inflated, so
                // "ReverseBoolConverter" must already be defined by then or the lookup throws.
                separator.SetBinding(
                    VisualElement.IsVisibleProperty,
                    new Binding("IsLastItem", converter: (IValueConverter)Resources["ReverseBoolConverter"]));

                return new StackLayout
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Children =
                    {
                        grid,
                        separator
                    }
                };
            });
        }
    }
}
