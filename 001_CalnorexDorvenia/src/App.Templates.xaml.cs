using Calnorex.Dorvenia.ViewModels;
using Prism;
using Xamarin.Forms;

namespace Calnorex.Dorvenia
{
    /// <summary>
    /// Loaders of the home card templates that App.InitializeComponent registers; the quotation
    /// card is App.3's LoadDataTemplate1, the generic card App.4's GenericHomeTemplate.
    /// </summary>
    public partial class App : PrismApplication
    {
        /// <summary>
        /// Home quotation card (QuotationEntityWrapper): built by LoadDataTemplate1.
        /// </summary>
        private sealed class QuotationHomeTemplate
        {
            internal object[] parentValues;

            internal App root;

            internal object LoadDataTemplate() => root.LoadDataTemplate1().CreateContent();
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
        /// title and the card's label rows; a tap opens the card's page.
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
                BindableLayout.SetItemTemplate(labels, new DataTemplate(() =>
                {
                    var first = new Label { HorizontalOptions = LayoutOptions.StartAndExpand };
                    first.SetBinding(Label.TextProperty, new Binding("FirstProperty"));
                    var second = new Label { FontAttributes = FontAttributes.Bold };
                    second.SetBinding(Label.TextProperty, new Binding("SecondProperty"));
                    var third = new Label();
                    third.SetBinding(Label.TextProperty, new Binding("ThirdProperty"));
                    return new StackLayout { Orientation = StackOrientation.Horizontal, Children = { first, second, third } };
                }));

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
    }
}
