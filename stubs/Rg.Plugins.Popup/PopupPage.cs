// Stand-in for Rg.Plugins.Popup (not served here): the popup page base class that the app's dialogs derive
// from, with the properties their XAML sets and the background-click hook they override.
using Rg.Plugins.Popup.Animations;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Pages
{
    /// <summary>A page shown over the current page through <see cref="PopupNavigation.Instance"/>.</summary>
    public class PopupPage : ContentPage
    {
        /// <summary>Whether a click on the dimmed background closes the popup (default true).</summary>
        public static readonly BindableProperty CloseWhenBackgroundIsClickedProperty =
            BindableProperty.Create(nameof(CloseWhenBackgroundIsClicked), typeof(bool), typeof(PopupPage), true);

        /// <summary>Whether the content moves up by the keyboard's height when it opens (default true).</summary>
        public static readonly BindableProperty HasKeyboardOffsetProperty =
            BindableProperty.Create(nameof(HasKeyboardOffset), typeof(bool), typeof(PopupPage), true);

        /// <summary>The animation used to show and hide the popup.</summary>
        public static readonly BindableProperty AnimationProperty =
            BindableProperty.Create(nameof(Animation), typeof(ScaleAnimation), typeof(PopupPage), null);

        /// <summary>Creates a popup with the default dimmed background (half-transparent black).</summary>
        public PopupPage()
        {
            BackgroundColor = Color.FromRgba(0, 0, 0, 0.5);
        }

        /// <summary>Whether a click on the background closes the popup.</summary>
        public bool CloseWhenBackgroundIsClicked
        {
            get => (bool)GetValue(CloseWhenBackgroundIsClickedProperty);
            set => SetValue(CloseWhenBackgroundIsClickedProperty, value);
        }

        /// <summary>Whether the content moves up by the keyboard's height.</summary>
        public bool HasKeyboardOffset
        {
            get => (bool)GetValue(HasKeyboardOffsetProperty);
            set => SetValue(HasKeyboardOffsetProperty, value);
        }

        /// <summary>The show/hide animation (kept, not played headless).</summary>
        public ScaleAnimation Animation
        {
            get => (ScaleAnimation)GetValue(AnimationProperty);
            set => SetValue(AnimationProperty, value);
        }

        /// <summary>Called on a background click; returning true closes the popup. The base answers <see cref="CloseWhenBackgroundIsClicked"/>.</summary>
        protected virtual bool OnBackgroundClicked()
        {
            return CloseWhenBackgroundIsClicked;
        }
    }
}
