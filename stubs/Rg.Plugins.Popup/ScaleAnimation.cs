// Stand-in for Rg.Plugins.Popup (not served here): the scale/move animation that the app's bottom-sheet XAML
// sets on its popups, and the position enum it takes.
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Enums
{
    /// <summary>Where the popup content comes from or leaves to.</summary>
    public enum MoveAnimationOptions
    {
        /// <summary>No move, only scale.</summary>
        Center,

        /// <summary>From or to the left edge.</summary>
        Left,

        /// <summary>From or to the right edge.</summary>
        Right,

        /// <summary>From or to the top edge.</summary>
        Top,

        /// <summary>From or to the bottom edge.</summary>
        Bottom
    }
}

namespace Rg.Plugins.Popup.Animations
{
    using Rg.Plugins.Popup.Enums;

    /// <summary>Describes how a popup appears and disappears; headless it is kept as data and not played.</summary>
    public class ScaleAnimation
    {
        /// <summary>Where the content comes from when shown.</summary>
        public MoveAnimationOptions PositionIn { get; set; } = MoveAnimationOptions.Center;

        /// <summary>Where the content leaves to when hidden.</summary>
        public MoveAnimationOptions PositionOut { get; set; } = MoveAnimationOptions.Center;

        /// <summary>Show duration in milliseconds.</summary>
        public uint DurationIn { get; set; } = 200;

        /// <summary>Hide duration in milliseconds.</summary>
        public uint DurationOut { get; set; } = 200;

        /// <summary>Easing of the show animation.</summary>
        public Easing EasingIn { get; set; } = Easing.Linear;

        /// <summary>Easing of the hide animation.</summary>
        public Easing EasingOut { get; set; } = Easing.Linear;

        /// <summary>Whether the dimmed background fades with the content.</summary>
        public bool HasBackgroundAnimation { get; set; } = true;
    }
}
