/*
 * Builds the page's view tree in code and binds it to the BindingContext: quantity or
 * surface/yield inputs, price and form-item lists, cancel/next buttons, and a busy overlay
 * spanning both rows.
 */
using Calnorex.Dorvenia.Views.CustomViews;
using Calnorex.Dorvenia.Views.CustomViews.FormViews;
using Plugin.CrossPlatformTintedImage.Abstractions;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Rg.Plugins.Popup.Services;

namespace Calnorex.Dorvenia.Views.ClientPages.Dorvenia
{
    public partial class OfferSubscriptionPage : ContentPage
    {
        /// <summary>
        /// Assigned only inside InitializeComponent, so it is null until that method runs.
        /// </summary>
        private Entry EntryQuantity;

        private void InitializeComponent()
        {
            var emptyValueVisibilityConverter = (IValueConverter)Application.Current.Resources["EmptyValueVisibilityValueConverter"];
            var reverseBoolConverter = (IValueConverter)Application.Current.Resources["ReverseBoolConverter"];
            var missingValueBorderColorConverter = (IValueConverter)Application.Current.Resources["MissingRequiredValueBorderColorValueConverter"];

            StackLayout CreateFieldTitle(string text)
            {
                return new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    Spacing = 2,
                    Children =
                    {
                        new Label { FontAttributes = FontAttributes.Bold, Margin = new Thickness(2, 0, 0, 0), Text = text, VerticalOptions = LayoutOptions.Start },
                        new Label { FontAttributes = FontAttributes.Bold, Text = "*", TextColor = Color.Red, VerticalOptions = LayoutOptions.Start }
                    }
                };
            }

            Entry CreateNumericEntry(string path)
            {
                var entry = new Entry
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    HorizontalTextAlignment = TextAlignment.End,
                    Keyboard = Keyboard.Numeric,
                    VerticalOptions = LayoutOptions.Center
                };
                entry.SetBinding(Entry.TextProperty, path);
                return entry;
            }

            Frame CreateEntryFrame(Entry entry, string unit, string missingPath)
            {
                var unitLabel = new Label
                {
                    BackgroundColor = Color.White,
                    FontAttributes = FontAttributes.Bold,
                    HorizontalOptions = LayoutOptions.End,
                    Margin = new Thickness(2),
                    Text = unit,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    VerticalTextAlignment = TextAlignment.Center
                };
                unitLabel.SetDynamicResource(Label.TextColorProperty, "PrimaryTextColorMedium");

                var frame = new Frame
                {
                    Content = new StackLayout
                    {
                        Orientation = StackOrientation.Horizontal,
                        Padding = new Thickness(5, 0),
                        Spacing = 0,
                        Children = { entry, unitLabel }
                    }
                };
                frame.SetBinding(Frame.BorderColorProperty, new Binding(missingPath, converter: missingValueBorderColorConverter));
                frame.SetDynamicResource(VisualElement.StyleProperty, "EntryFrame");
                return frame;
            }

            StackLayout CreateStepButton(string image, string parameter)
            {
                var stepImage = new TintedImage
                {
                    HeightRequest = 30,
                    Source = image,
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    WidthRequest = 30
                };
                stepImage.SetDynamicResource(TintedImage.TintColorProperty, "PrimaryColor");

                var stepTap = new TapGestureRecognizer { CommandParameter = parameter };
                stepTap.SetBinding(TapGestureRecognizer.CommandProperty, "OnStepQuantityCommand");

                var stepLayout = new StackLayout { Children = { stepImage } };
                stepLayout.SetBinding(VisualElement.IsVisibleProperty, "Item.Details.IsModificationStepVisible");
                stepLayout.GestureRecognizers.Add(stepTap);
                return stepLayout;
            }

            ButtonView CreateButton(string text, string command, int column)
            {
                var button = new ButtonView();
                Grid.SetColumn(button, column);
                button.SetValue(ButtonView.TextProperty, text);
                var tap = new TapGestureRecognizer();
                tap.SetBinding(TapGestureRecognizer.CommandProperty, command);
                button.GestureRecognizers.Add(tap);
                return button;
            }

            NavigationPage.SetTitleView(this, new TitleView());

            // Header
            var nameLabel = new Label { FontAttributes = FontAttributes.Bold, HorizontalTextAlignment = TextAlignment.Center };
            nameLabel.SetBinding(Label.TextProperty, "Item.Details.Name");

            var qualityLabel = new Label { FontAttributes = FontAttributes.Italic, HorizontalTextAlignment = TextAlignment.Center };
            qualityLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("Item.Details.QualityDescription", converter: emptyValueVisibilityConverter));
            qualityLabel.SetBinding(Label.TextProperty, "Item.Details.QualityDescription");
            qualityLabel.SetDynamicResource(Label.TextColorProperty, "PrimaryTextColorMedium");

            var headerLayout = new StackLayout
            {
                Padding = new Thickness(10, 15),
                Children = { nameLabel, qualityLabel }
            };
            headerLayout.SetDynamicResource(VisualElement.BackgroundColorProperty, "PictoButtonColor");

            // Quantity
            var quantityTitle = CreateFieldTitle("Quantité");
            Grid.SetColumn(quantityTitle, 0);

            EntryQuantity = CreateNumericEntry("Item.Quantity");

            var quantityInputLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Children =
                {
                    CreateStepButton("moins", "moins"),
                    CreateEntryFrame(EntryQuantity, "T", "Item.IsQuantityMissing"),
                    CreateStepButton("plus", "plus")
                }
            };
            Grid.SetColumn(quantityInputLayout, 1);

            var maxImage = new TintedImage
            {
                HeightRequest = 30,
                Source = "affect_all",
                VerticalOptions = LayoutOptions.CenterAndExpand,
                WidthRequest = 30
            };
            maxImage.SetDynamicResource(TintedImage.TintColorProperty, "PrimaryColor");

            var maxTap = new TapGestureRecognizer();
            maxTap.SetBinding(TapGestureRecognizer.CommandProperty, "OnMaxQuantityCommand");

            var maxLayout = new StackLayout { Children = { maxImage } };
            maxLayout.GestureRecognizers.Add(maxTap);

            var maxFrame = new Frame
            {
                CornerRadius = 5,
                HasShadow = false,
                Margin = new Thickness(0, 1),
                Padding = new Thickness(2),
                Content = new Frame
                {
                    BackgroundColor = Color.White,
                    HasShadow = false,
                    Padding = new Thickness(7, 0),
                    Content = maxLayout
                }
            };
            maxFrame.SetDynamicResource(VisualElement.BackgroundColorProperty, "PrimaryColor");
            maxFrame.SetBinding(VisualElement.IsVisibleProperty, new Binding("Item.Details.QuantityMaxi", converter: emptyValueVisibilityConverter));
            Grid.SetColumn(maxFrame, 2);

            var quantityGrid = new Grid
            {
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = new GridLength(1.5, GridUnitType.Star) },
                    new ColumnDefinition { Width = GridLength.Auto }
                },
                Padding = new Thickness(10, 10, 10, 5),
                Children = { quantityTitle, quantityInputLayout, maxFrame }
            };
            quantityGrid.SetBinding(VisualElement.IsVisibleProperty, new Binding("Item.Details.HaveSurfaceRendement", converter: reverseBoolConverter));

            // Surface and yield
            var surfaceTitle = CreateFieldTitle("Surface");
            Grid.SetColumn(surfaceTitle, 0);
            Grid.SetRow(surfaceTitle, 0);

            var surfaceEntry = CreateNumericEntry("Item.Surface");
            surfaceEntry.ReturnType = ReturnType.Next;
            var surfaceFrame = CreateEntryFrame(surfaceEntry, "Ha", "Item.IsSurfaceMissing");
            Grid.SetColumn(surfaceFrame, 0);
            Grid.SetRow(surfaceFrame, 1);

            var yieldTitle = CreateFieldTitle("Rendement");
            Grid.SetColumn(yieldTitle, 1);
            Grid.SetRow(yieldTitle, 0);

            var yieldFrame = CreateEntryFrame(CreateNumericEntry("Item.Yield"), "T/Ha", "Item.IsYieldMissing");
            Grid.SetColumn(yieldFrame, 1);
            Grid.SetRow(yieldFrame, 1);

            var surfaceYieldLabel = new Label { HorizontalOptions = LayoutOptions.End, Margin = new Thickness(0, 0, 10, 0) };
            surfaceYieldLabel.SetBinding(Label.TextProperty, "Item.SurfaceYieldLabel");
            Grid.SetColumnSpan(surfaceYieldLabel, 2);
            Grid.SetRow(surfaceYieldLabel, 2);

            var surfaceYieldGrid = new Grid
            {
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Star }
                },
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto }
                },
                Padding = new Thickness(10, 10, 10, 5),
                Children = { surfaceTitle, surfaceFrame, yieldTitle, yieldFrame, surfaceYieldLabel }
            };
            surfaceYieldGrid.SetBinding(VisualElement.IsVisibleProperty, "Item.Details.HaveSurfaceRendement");

            // Maximum quantity
            var maxQuantityLabel = new Label { HorizontalOptions = LayoutOptions.End, Margin = new Thickness(10, 0, 20, 0) };
            maxQuantityLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("Item.Details.FormattedQuantityMaxi", converter: emptyValueVisibilityConverter));
            maxQuantityLabel.SetBinding(Label.TextProperty, "Item.Details.FormattedQuantityMaxi");
            maxQuantityLabel.SetDynamicResource(Label.TextColorProperty, "PrimaryTextColorMedium");

            // Prices and form items
            var pricesLayout = new StackLayout { Padding = new Thickness(10, 0, 20, 10) };
            pricesLayout.SetBinding(BindableLayout.ItemsSourceProperty, "Item.Prices");
            BindableLayout.SetItemTemplate(pricesLayout, new DataTemplate(new PricesTemplate { root = this }.LoadDataTemplate));

            var formItemsLayout = new StackLayout();
            formItemsLayout.SetBinding(BindableLayout.ItemsSourceProperty, "FormItems");
            BindableLayout.SetItemTemplate(formItemsLayout, new DataTemplate(new FormItemsTemplate { root = this }.LoadDataTemplate));

            var formItemsContainer = new StackLayout { Children = { formItemsLayout } };

            var priceDetailsLayout = new StackLayout
            {
                Margin = new Thickness(0, 10, 0, 0),
                Padding = new Thickness(10),
                Spacing = 10
            };
            priceDetailsLayout.SetBinding(BindableLayout.ItemsSourceProperty, "Item.Prices");
            BindableLayout.SetItemTemplate(priceDetailsLayout, new DataTemplate(new PriceDetailsTemplate { root = this }.LoadDataTemplate));

            var formLayout = new StackLayout
            {
                Spacing = 0,
                Children =
                {
                    quantityGrid,
                    surfaceYieldGrid,
                    maxQuantityLabel,
                    pricesLayout,
                    formItemsContainer,
                    priceDetailsLayout,
                    new BoxView { BackgroundColor = Color.Transparent, HeightRequest = 30 }
                }
            };
            formLayout.SetBinding(VisualElement.IsVisibleProperty, "IsFormVisible");

            var scrollView = new ScrollView
            {
                Content = new StackLayout { Children = { headerLayout, formLayout } }
            };
            Grid.SetRow(scrollView, 0);

            // Buttons
            var cancelButton = CreateButton("Annuler", "OnCancelCommand", 0);
            cancelButton.SetDynamicResource(ButtonView.BackgroundColorProperty, "PrimaryTextColorLight");

            var nextButton = CreateButton("Suivant", "OnValidateCommand", 1);

            var buttonsGrid = new Grid
            {
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Star }
                },
                ColumnSpacing = 5,
                Padding = new Thickness(10, 0, 10, 10),
                VerticalOptions = LayoutOptions.End,
                Children = { cancelButton, nextButton }
            };
            Grid.SetRow(buttonsGrid, 1);
            buttonsGrid.SetBinding(VisualElement.IsVisibleProperty, "IsFormVisible");

            var loadingView = new LoadingView();
            Grid.SetRowSpan(loadingView, 2);
            loadingView.SetBinding(VisualElement.IsVisibleProperty, "IsBusy");

            Content = new Grid
            {
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Star },
                    new RowDefinition { Height = GridLength.Auto }
                },
                Margin = Device.RuntimePlatform == Device.iOS ? new Thickness(0, 0, 0, 10) : new Thickness(0),
                Children = { scrollView, buttonsGrid, loadingView }
            };
        }
    }
}
