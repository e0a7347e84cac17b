/*
 * Builds a centered label template for delivery quality items, binding text, colour and width to
 * Text, Index and Width, with the colour converter found by key.
 */
namespace Calnorex.Dorvenia.Views.ClientPages.Dorvenia
{
  using Xamarin.Forms;

  public partial class DeliveriesAgriPage : ContentPage
  {
    private DataTemplate CreateDeliveryQualityLabelTemplate()
    {
      return new DataTemplate(() =>
      {
        var label = new Label
        {
          HorizontalOptions = LayoutOptions.CenterAndExpand,
          HorizontalTextAlignment = TextAlignment.Center
        };

        label.SetBinding(Label.TextProperty, "Text");
        // The converter may be null when neither resource dictionary holds the key.
        label.SetBinding(Label.TextColorProperty, new Binding("Index", converter: FindQualityColorConverter()));
        label.SetBinding(VisualElement.WidthRequestProperty, "Width");

        return label;
      });
    }

    private IValueConverter FindQualityColorConverter()
    {
      object converter;
      // Page resources win over application ones; a non-converter value under the key returns null
      // without trying the application.
      if (Resources != null && Resources.TryGetValue("DeliveryQualityItemColorValueConverter", out converter))
      {
        return converter as IValueConverter;
      }

      if (Application.Current != null && Application.Current.Resources != null
          && Application.Current.Resources.TryGetValue("DeliveryQualityItemColorValueConverter", out converter))
      {
        return converter as IValueConverter;
      }

      return null;
    }
  }
}
