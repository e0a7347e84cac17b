using Xamarin.Forms;

namespace Calnorex.Dorvenia.Views.CustomViews
{
    /// <summary>
    /// Thin horizontal line between rows, in the theme's separator colour.
    /// </summary>
    public class SeparatorView : BoxView
    {
        public SeparatorView()
        {
            HeightRequest = 1d;
            HorizontalOptions = LayoutOptions.FillAndExpand;
            VerticalOptions = LayoutOptions.End;
            SetDynamicResource(ColorProperty, "SeparatorColor");
        }
    }
}
