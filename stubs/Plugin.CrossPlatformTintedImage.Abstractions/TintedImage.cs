// Stand-in for Plugin.CrossPlatformTintedImage (not served here): an Image whose TintColor is a bindable
// property; a renderer would recolour the picture's opaque pixels with it (nothing is drawn headless).
using Xamarin.Forms;

namespace Plugin.CrossPlatformTintedImage.Abstractions
{
    /// <summary>An image recoloured with <see cref="TintColor"/>; Color.Default leaves it as is.</summary>
    public class TintedImage : Image
    {
        /// <summary>The tint colour property.</summary>
        public static readonly BindableProperty TintColorProperty =
            BindableProperty.Create(nameof(TintColor), typeof(Color), typeof(TintedImage), Color.Default);

        /// <summary>The tint colour.</summary>
        public Color TintColor
        {
            get => (Color)GetValue(TintColorProperty);
            set => SetValue(TintColorProperty, value);
        }
    }
}
