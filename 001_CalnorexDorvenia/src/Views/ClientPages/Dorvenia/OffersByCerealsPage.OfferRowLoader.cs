/*
 * Builds the visual tree for one offer row: an outer stack holding a four-row, two-column grid and
 * a thin divider below it. Each label, and the icon frame, binds to a property of the row's
 * binding context. Tapping the grid runs a command taken from the binding context of the element
 * named "ContentPage", with the row item as parameter. LoadDataTemplate creates every element, and
 * for each markup extension it calls CreateServiceProvider. That method hands the extension the
 * chain of objects from the current element up to the root, followed by parentValues, plus the
 * name scope so the name or resource key can be resolved.
 */
using System;
using System.Reflection;
using Plugin.CrossPlatformTintedImage.Abstractions;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.Xaml.Internals;

namespace Calnorex.Dorvenia.Views.ClientPages.Dorvenia
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OffersByCerealsPage : ContentPage
    {
        public OffersByCerealsPage()
        {
            // InitializeComponent builds the page's own content; the row layout below is built
            // separately, once per call to LoadDataTemplate.
            InitializeComponent();
        }

        private sealed partial class OfferRowTemplate
        {
            /// <summary>
            /// Nothing is cached, so every call returns a new root with its own elements and
            /// bindings, one per displayed row.
            /// </summary>
            internal object LoadDataTemplate()
            {
                StackLayout itemLayout = new StackLayout()
                {
                    Spacing = 0.0
                };
                // This scope is attached to the root and passed to every service provider below,
                // so all lookups made while building this row share it.
                NameScope nameScope = new NameScope();
                NameScope.SetNameScope(itemLayout, nameScope);
                Grid grid = new Grid()
                {
                    ColumnDefinitions = 
                    {
                        new ColumnDefinition
                        {
                            // Column 0 takes all width left over after column 1, which sizes to
                            // its content. With four Auto rows, each row is only as tall as its
                            // tallest child.
                            Width = GridLength.Star
                        }, 
                        new ColumnDefinition
                        {
                            Width = GridLength.Auto
                        }
                    }, 
                    Padding = 10, 
                    RowDefinitions = 
                    {
                        new RowDefinition
                        {
                            Height = GridLength.Auto
                        }, 
                        new RowDefinition
                        {
                            Height = GridLength.Auto
                        }, 
                        new RowDefinition
                        {
                            Height = GridLength.Auto
                        }, 
                        new RowDefinition
                        {
                            Height = GridLength.Auto
                        }
                    }, 
                    RowSpacing = 0.0
                };
                TapGestureRecognizer tapGestureRecognizer = new TapGestureRecognizer();
                // The reference is resolved by name rather than through the row's own binding
                // context, so the command comes from outside the row item.
                ReferenceExtension pageReference = new ReferenceExtension
                {
                    Name = "ContentPage"
                };
                // The targets are ordered innermost first (recognizer, grid, root), and
                // CreateServiceProvider appends parentValues after them. Path then reaches into
                // the named element's BindingContext for the command.
                Binding commandBinding = new Binding()
                {
                    Source = pageReference.ProvideValue(CreateServiceProvider(new object[] { tapGestureRecognizer, grid, itemLayout }, typeof(BindingExtension).GetRuntimeProperty("Source"), nameScope)),
                    Path = "BindingContext.OnSelectedItemCommand"
                };
                tapGestureRecognizer.SetBinding(TapGestureRecognizer.CommandProperty, commandBinding);
                // Path "." binds the whole row item, so the command receives the tapped item
                // itself as its parameter.
                Binding commandParameterBinding = new Binding()
                {
                    Path = "."
                };
                tapGestureRecognizer.SetBinding(TapGestureRecognizer.CommandParameterProperty, commandParameterBinding);
                grid.GestureRecognizers.Add(tapGestureRecognizer);
                StackLayout stackLayout = new StackLayout()
                {
                    Spacing = 0.0
                };
                // This stack, in cell (0,0), only wraps the title label.
                Grid.SetColumn(stackLayout, 0);
                Grid.SetRow(stackLayout, 0);
                Label label = new Label
                {
                    FontAttributes = FontAttributes.Bold,
                    HorizontalOptions = LayoutOptions.StartAndExpand
                };
                Binding titleBinding = new Binding
                {
                    Path = "Title"
                };
                label.SetBinding(Label.TextProperty, titleBinding);
                stackLayout.Children.Add(label);
                grid.Children.Add(stackLayout);
                Label label2 = new Label
                {
                    FontAttributes = FontAttributes.Italic
                };
                // The quantity sits in column 1 beside the title, aligned to the end and top of
                // its cell.
                Grid.SetColumn(label2, 1);
                Grid.SetRow(label2, 0);
                label2.HorizontalOptions = LayoutOptions.End;
                Binding quantityBinding = new Binding
                {
                    Path = "Quantity"
                };
                label2.SetBinding(Label.TextProperty, quantityBinding);
                label2.VerticalOptions = LayoutOptions.Start;
                grid.Children.Add(label2);
                Label label3 = new Label();
                Grid.SetColumn(label3, 0);
                Grid.SetRow(label3, 1);
                label3.HorizontalOptions = LayoutOptions.StartAndExpand;
                // The converter is looked up by key with label3 as the innermost target, so the
                // resource search starts at the label and walks outward.
                StaticResourceExtension staticResourceExtension = new StaticResourceExtension
                {
                    Key = "EmptyValueVisibilityValueConverter"
                };
                // IsVisible and Text both bind to Comments but through separate Binding objects:
                // one passes through the converter, the other shows the raw value.
                Binding commentsVisibilityBinding = new Binding
                {
                    Converter = (IValueConverter)staticResourceExtension.ProvideValue(CreateServiceProvider(new object[] { label3, grid, itemLayout }, typeof(BindingExtension).GetRuntimeProperty("Converter"), nameScope)),
                    Path = "Comments"
                };
                label3.SetBinding(VisualElement.IsVisibleProperty, commentsVisibilityBinding);
                Binding commentsBinding = new Binding
                {
                    Path = "Comments"
                };
                label3.SetBinding(Label.TextProperty, commentsBinding);
                grid.Children.Add(label3);
                Label label4 = new Label
                {
                    FontSize = 18.0,
                    FontAttributes = FontAttributes.Bold | FontAttributes.Italic
                };
                Grid.SetColumn(label4, 0);
                Grid.SetRow(label4, 2);
                label4.HorizontalOptions = LayoutOptions.StartAndExpand;
                Binding priceBinding = new Binding
                {
                    Path = "FormattedPrice"
                };
                label4.SetBinding(Label.TextProperty, priceBinding);
                // A dynamic resource keeps following the resource if it is replaced later, unlike
                // the static lookups used for the converters.
                label4.SetDynamicResource(Label.TextColorProperty, "ContractRedColor");
                label4.VerticalOptions = LayoutOptions.Center;
                grid.Children.Add(label4);
                Label label5 = new Label
                {
                    FontAttributes = FontAttributes.Italic
                };
                Grid.SetColumn(label5, 0);
                Grid.SetRow(label5, 3);
                // The same converter key is looked up again, this time with label5 as the
                // innermost target.
                StaticResourceExtension staticResourceExtension2 = new StaticResourceExtension
                {
                    Key = "EmptyValueVisibilityValueConverter"
                };
                // Alert uses the same pattern as Comments: visibility comes through the converter,
                // text comes directly.
                Binding alertVisibilityBinding = new Binding
                {
                    Converter = (IValueConverter)staticResourceExtension2.ProvideValue(CreateServiceProvider(new object[] { label5, grid, itemLayout }, typeof(BindingExtension).GetRuntimeProperty("Converter"), nameScope)),
                    Path = "Alert"
                };
                label5.SetBinding(VisualElement.IsVisibleProperty, alertVisibilityBinding);
                Binding alertBinding = new Binding
                {
                    Path = "Alert"
                };
                label5.SetBinding(Label.TextProperty, alertBinding);
                label5.SetDynamicResource(Label.TextColorProperty, "ContractRedColor");
                grid.Children.Add(label5);
                // The frame is a fixed 40 by 40 square with no padding, placed in column 1 and
                // spanning rows 1 and 2, aligned to the bottom end of that area.
                Frame frame = new Frame();
                frame.SetDynamicResource(VisualElement.BackgroundColorProperty, "PictoButtonColor");
                frame.CornerRadius = 5f;
                Grid.SetColumn(frame, 1);
                Grid.SetRow(frame, 1);
                Grid.SetRowSpan(frame, 2);
                frame.HasShadow = false;
                frame.HeightRequest = 40.0;
                frame.HorizontalOptions = LayoutOptions.End;
                Binding bottomSheetBinding = new Binding
                {
                    Path = "IsBottomSheetAvailable"
                };
                // The icon frame is shown only when the row item's IsBottomSheetAvailable value
                // makes IsVisible true.
                frame.SetBinding(VisualElement.IsVisibleProperty, bottomSheetBinding);
                frame.Padding = 0.0;
                frame.VerticalOptions = LayoutOptions.End;
                frame.WidthRequest = 40.0;
                TintedImage image = new TintedImage
                {
                    HorizontalOptions = LayoutOptions.Center,
                    Source = (ImageSource)new ImageSourceConverter().ConvertFromInvariantString("souscription")
                };
                image.SetDynamicResource(TintedImage.TintColorProperty, "PictonOrangeColor");
                image.VerticalOptions = LayoutOptions.Center;
                frame.Content = image;
                grid.Children.Add(frame);
                itemLayout.Children.Add(grid);
                // This divider is added to the outer stack after the grid, so it spans the full
                // row width under all four grid rows.
                BoxView boxView = new BoxView();
                boxView.SetDynamicResource(VisualElement.BackgroundColorProperty, "DepotColorMedium");
                boxView.HeightRequest = 1.0;
                boxView.Margin = new Thickness(0.0, 0.0, 0.0, 0.0);
                itemLayout.Children.Add(boxView);
                return itemLayout;
            }

            /// <summary>
            /// The service provider answers both IProvideValueTarget and IReferenceProvider with
            /// the same object, so an extension sees the same parent chain and name scope whichever
            /// interface it asks for.
            /// </summary>
            private IServiceProvider CreateServiceProvider(object[] targets, object targetProperty, INameScope nameScope)
            {
                // The combined array holds the targets first, then parentValues. For example, 3
                // targets and 2 parent values give 5 slots: targets at 0 to 2 and parent values at
                // 3 to 4.
                object[] objectAndParents = new object[targets.Length + parentValues.Length];
                Array.Copy(targets, 0, objectAndParents, 0, targets.Length);
                Array.Copy(parentValues, 0, objectAndParents, targets.Length, parentValues.Length);
                // targetProperty is the reflected Source or Converter property of the binding
                // extension. It tells the extension which property its value is meant for.
                SimpleValueTargetProvider valueTargetProvider = new SimpleValueTargetProvider(objectAndParents, targetProperty, nameScope);
                XamlServiceProvider serviceProvider = new XamlServiceProvider();
                serviceProvider.Add(typeof(IProvideValueTarget), valueTargetProvider);
                serviceProvider.Add(typeof(IReferenceProvider), valueTargetProvider);
                return serviceProvider;
            }
        }
    }
}
