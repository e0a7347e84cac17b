/*
 * Builds in code the view for one card item: a round culture image beside a two-row text grid of
 * title, subtitle and their values, inside a white rounded frame wrapped in a StackLayout. Every
 * label and the image bind to the item's binding context, while a tap on the frame runs a command
 * found on an ancestor view model and passes the item along. The two converters are read from
 * application resources by key, so those resources must be registered before LoadDataTemplate
 * runs. Each call returns a new, separate tree.
 */
using Prism;
using Xamarin.Forms;
using Xamarin.Forms.Shapes;
using Calnorex.Dorvenia.ViewModels;


namespace Calnorex.Dorvenia
{
	public partial class App : PrismApplication
	{
		private sealed class GenericHomeTemplate
		{
			/// <summary>
			/// The template and the app, as App.InitializeComponent hands them over.
			/// </summary>
			internal object[] parentValues;

			internal App root;

			internal object LoadDataTemplate()
			{
				// Both keys must exist in the application resources and hold an IValueConverter,
				// or the lookup or the cast throws before any view is built.
				var emptyValueVisibilityConverter = (IValueConverter)Application.Current.Resources["EmptyValueVisibilityValueConverter"];
				var cultureIdToImageConverter = (IValueConverter)Application.Current.Resources["CultureIdToImageConverter"];

				var tapGesture = new TapGestureRecognizer();
				// The card's own binding context is the item, so the command is looked up on the
				// nearest ancestor whose binding context is a ViewModelBase.
				tapGesture.SetBinding(TapGestureRecognizer.CommandProperty,
					new Binding("OnSelectedCardCommand",
						source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(ViewModelBase))));
				// The "." path binds the item itself, so the command receives the tapped card's
				// data object.
				tapGesture.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));

				var cultureImage = new Image
				{
					Aspect = Aspect.AspectFill,
					HeightRequest = 50d,
					WidthRequest = 50d,
					HorizontalOptions = LayoutOptions.Center,
					VerticalOptions = LayoutOptions.Center,
					Clip = new EllipseGeometry
					{
						Center = new Point(25, 25),
						RadiusX = 25d,
						RadiusY = 25d
					}
				};
				Grid.SetColumn(cultureImage, 0);
				Grid.SetRow(cultureImage, 0);
				cultureImage.SetBinding(VisualElement.IsVisibleProperty, new Binding("CultureId", converter: emptyValueVisibilityConverter));
				cultureImage.SetBinding(Image.SourceProperty, new Binding("CultureId", converter: cultureIdToImageConverter));

				var titleLabel = new Label
				{
					FontAttributes = FontAttributes.Bold,
					HorizontalOptions = LayoutOptions.StartAndExpand,
					VerticalOptions = LayoutOptions.CenterAndExpand
				};
				Grid.SetColumn(titleLabel, 0);
				Grid.SetRow(titleLabel, 0);
				titleLabel.SetBinding(Label.TextProperty, new Binding("Title"));
				titleLabel.SetBinding(Label.TextColorProperty, new Binding("TitleColor"));

				var titleValueLabel = new Label
				{
					FontAttributes = FontAttributes.Bold,
					HorizontalOptions = LayoutOptions.EndAndExpand,
					VerticalOptions = LayoutOptions.CenterAndExpand
				};
				Grid.SetColumn(titleValueLabel, 1);
				Grid.SetRow(titleValueLabel, 0);
				titleValueLabel.SetBinding(Label.TextProperty, new Binding("TitleValue"));
				titleValueLabel.SetBinding(Label.TextColorProperty, new Binding("TitleValueColor"));

				var subTitleLabel = new Label
				{
					FontAttributes = FontAttributes.Italic,
					HorizontalOptions = LayoutOptions.StartAndExpand,
					VerticalOptions = LayoutOptions.CenterAndExpand
				};
				Grid.SetColumn(subTitleLabel, 0);
				Grid.SetRow(subTitleLabel, 1);
				subTitleLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("SubTitle", converter: emptyValueVisibilityConverter));
				subTitleLabel.SetBinding(Label.TextProperty, new Binding("SubTitle"));
				subTitleLabel.SetBinding(Label.TextColorProperty, new Binding("SubTitleColor"));

				var subTitleValueLabel = new Label
				{
					FontAttributes = FontAttributes.Italic,
					HorizontalOptions = LayoutOptions.StartAndExpand,
					VerticalOptions = LayoutOptions.CenterAndExpand
				};
				Grid.SetColumn(subTitleValueLabel, 1);
				Grid.SetRow(subTitleValueLabel, 1);
				subTitleValueLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("SubTitleValue", converter: emptyValueVisibilityConverter));
				subTitleValueLabel.SetBinding(Label.TextProperty, new Binding("SubTitleValue"));
				subTitleValueLabel.SetBinding(Label.TextColorProperty, new Binding("SubTitleValueColor"));

				// The star column gives the title and subtitle the free width, and the Auto column
				// fits the values. When both subtitle labels are hidden, the Auto row shrinks to
				// nothing and the title row takes the whole 55 units.
				var textGrid = new Grid
				{
					ColumnDefinitions =
					{
						new ColumnDefinition { Width = GridLength.Star },
						new ColumnDefinition { Width = GridLength.Auto }
					},
					RowDefinitions =
					{
						new RowDefinition { Height = GridLength.Star },
						new RowDefinition { Height = GridLength.Auto }
					},
					HeightRequest = 55d,
					RowSpacing = 0d,
					VerticalOptions = LayoutOptions.Center
				};
				// Column 1 is the star column of cardGrid, so the text takes the width left after
				// the auto-sized image column.
				Grid.SetColumn(textGrid, 1);
				textGrid.Children.Add(titleLabel);
				textGrid.Children.Add(titleValueLabel);
				textGrid.Children.Add(subTitleLabel);
				textGrid.Children.Add(subTitleValueLabel);

				var cardGrid = new Grid
				{
					ColumnDefinitions =
					{
						new ColumnDefinition { Width = GridLength.Auto },
						new ColumnDefinition { Width = GridLength.Star }
					},
					ColumnSpacing = 10d
				};
				cardGrid.Children.Add(cultureImage);
				cardGrid.Children.Add(textGrid);

				var cardFrame = new Frame
				{
					BackgroundColor = Color.White,
					BorderColor = Color.FromHex("#EEEEEE"),
					CornerRadius = 10f,
					Margin = new Thickness(5d),
					Padding = new Thickness(10d),
					Content = cardGrid
				};
				// The recognizer sits on the frame, so a tap anywhere on the card fires it.
				cardFrame.GestureRecognizers.Add(tapGesture);

				// This local named root is the returned layout; inside this method it hides the
				// root field.
				var root = new StackLayout();
				root.Children.Add(cardFrame);
				return root;
			}
		}
	}
}
