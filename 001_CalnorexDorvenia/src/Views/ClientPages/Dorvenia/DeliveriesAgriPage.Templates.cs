using Plugin.CrossPlatformTintedImage.Abstractions;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Calnorex.Dorvenia.Views.ClientPages.Dorvenia
{
    /// <summary>
    /// What the code-built page (.Layout) and its row template (.DeliveryRowTemplate) use: the page
    /// under its name, the quality headers, one group of deliveries and the quality values of a row.
    /// </summary>
    public partial class DeliveriesAgriPage
    {
        private DeliveriesAgriPage _currentPage;

        /// <summary>
        /// The page, registered under this name so that a row finds it (FindByName).
        /// </summary>
        private DeliveriesAgriPage currentPage
        {
            get => _currentPage;
            set
            {
                _currentPage = value;
                INameScope nameScope = new NameScope();
                NameScope.SetNameScope(this, nameScope);
                nameScope.RegisterName(nameof(currentPage), value);
            }
        }

        private object LoadHeaderTemplate()
        {
            return CreateDeliveryQualityLabelTemplate().CreateContent();
        }

        private object LoadDeliveryTemplate()
        {
            return new DeliveryGroupTemplate { root = this }.LoadDataTemplate();
        }

        private sealed partial class DeliveryGroupTemplate
        {
            internal DeliveriesAgriPage root;

            /// <summary>
            /// One group: its header (title, weight, count of delivery notes) opens or closes it
            /// through the view model; the rows it holds follow.
            /// </summary>
            internal object LoadDataTemplate()
            {
                var header = new Grid
                {
                    ColumnDefinitions = new ColumnDefinitionCollection
                    {
                        new ColumnDefinition { Width = GridLength.Star },
                        new ColumnDefinition { Width = GridLength.Auto },
                        new ColumnDefinition { Width = 80d },
                        new ColumnDefinition { Width = 30d }
                    },
                    Padding = new Thickness(10d, 8d)
                };
                header.SetDynamicResource(VisualElement.BackgroundColorProperty, "AgriDeliveryGroupHeader");
                var tap = new TapGestureRecognizer();
                tap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.OnSelectedItemCommand", source: root));
                tap.SetBinding(TapGestureRecognizer.CommandParameterProperty, ".");
                header.GestureRecognizers.Add(tap);

                var title = new Label { FontAttributes = FontAttributes.Bold, VerticalOptions = LayoutOptions.Center };
                title.SetBinding(Label.TextProperty, "Key.Title");
                var weight = new Label { FontAttributes = FontAttributes.Italic, HorizontalTextAlignment = TextAlignment.End, VerticalOptions = LayoutOptions.Center };
                weight.SetBinding(Label.TextProperty, "Key.Weight", stringFormat: "{0} T");
                Grid.SetColumn(weight, 1);
                var count = new Label { FontAttributes = FontAttributes.Bold, HorizontalOptions = LayoutOptions.Center, VerticalOptions = LayoutOptions.Center };
                count.SetBinding(Label.TextProperty, "Key.CountOfDeliveries", stringFormat: "{0} BL");
                var countFrame = new Frame
                {
                    BackgroundColor = Color.Transparent,
                    Content = count,
                    CornerRadius = 10f,
                    HorizontalOptions = LayoutOptions.Center,
                    Margin = new Thickness(5d),
                    Padding = new Thickness(7d, 2d),
                    VerticalOptions = LayoutOptions.Center
                };
                countFrame.SetDynamicResource(Frame.BorderColorProperty, "AgriDeliveryGroupHeaderText");
                Grid.SetColumn(countFrame, 2);
                var arrow = new TintedImage { HorizontalOptions = LayoutOptions.End, Margin = new Thickness(0d, 10d), Source = "expand", VerticalOptions = LayoutOptions.Center };
                arrow.SetBinding(VisualElement.RotationProperty, "Key.IsCollapsed", converter: (IValueConverter)Application.Current.Resources["BoolToArrowConverter"]);
                arrow.SetDynamicResource(TintedImage.TintColorProperty, "AgriDeliveryGroupHeaderText");
                Grid.SetColumn(arrow, 3);
                foreach (var label in new[] { title, weight, count })
                    label.SetDynamicResource(Label.TextColorProperty, "AgriDeliveryGroupHeaderText");
                header.Children.Add(title);
                header.Children.Add(weight);
                header.Children.Add(countFrame);
                header.Children.Add(arrow);

                var rows = new StackLayout { Spacing = 0d };
                rows.SetBinding(BindableLayout.ItemsSourceProperty, ".");
                BindableLayout.SetItemTemplate(rows, new DataTemplate(new DeliveryTemplate { root = root }.LoadDataTemplate));
                return new StackLayout { Spacing = 0d, Children = { header, rows } };
            }

            internal sealed partial class DeliveryTemplate
            {
                internal DeliveriesAgriPage root;
            }
        }

        private sealed class QualityValueTemplate
        {
            internal DeliveriesAgriPage root;

            internal object LoadDataTemplate()
            {
                return root.CreateDeliveryQualityLabelTemplate().CreateContent();
            }
        }
    }
}
