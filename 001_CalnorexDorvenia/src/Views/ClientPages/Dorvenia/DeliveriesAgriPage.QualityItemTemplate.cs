/*
 * Builds the data template for delivery quality rows, where each item becomes a centered label
 * bound to its Text, Index and Width. The Index is turned into a text color by a converter looked
 * up by key, first in the page resources and then in the application resources.
 */
using System;
using Prism.Navigation;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Calnorex.Dorvenia.Views.ClientPages.Dorvenia
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DeliveriesAgriPage : ContentPage
    {
        private DataTemplate CreateDeliveryQualityItemTemplate()
        {
            return new DataTemplate(() =>
            {
                var label = new Label
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    HorizontalTextAlignment = TextAlignment.Center
                };
                label.SetBinding(Label.TextProperty, "Text");
                // If no converter is found, the binding gets a null converter and Index is applied
                // unconverted.
                label.SetBinding(Label.TextColorProperty,
                    new Binding("Index", converter: FindConverter("DeliveryQualityItemColorValueConverter")));
                label.SetBinding(VisualElement.WidthRequestProperty, "Width");
                return label;
            });
        }

        private IValueConverter FindConverter(string key)
        {
            object value;
            // A match here returns at once, even when it is not an IValueConverter, so the
            // application resources are not checked.
            if (Resources != null && Resources.TryGetValue(key, out value))
                return value as IValueConverter;
            if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
                return value as IValueConverter;
            return null;
        }
    }
}
