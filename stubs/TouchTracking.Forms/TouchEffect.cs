// Stand-in for TouchTracking.Forms' TouchEffect (not served here): attached in XAML like the real one;
// headless there are no fingers, so a test raises touches with TouchEffect.Raise or OnTouchAction.
using System;
using System.Linq;
using Xamarin.Forms;

namespace TouchTracking.Forms
{
    /// <summary>Reports the touches on the element it is attached to.</summary>
    public class TouchEffect : RoutingEffect
    {
        /// <summary>Creates the effect (platform id "TouchTracking.TouchEffect").</summary>
        public TouchEffect() : base("TouchTracking.TouchEffect")
        {
        }

        /// <summary>
        /// When true, a pressed finger keeps reporting Moved/Released even outside the element; when false,
        /// leaving the element's bounds ends the touch with Exited (only checked once the element has a size).
        /// </summary>
        public bool Capture { get; set; }

        /// <summary>Raised for each touch.</summary>
        public event TouchActionEventHandler TouchAction;

        /// <summary>Test hook: delivers a touch to every TouchEffect attached to <paramref name="element"/>; returns how many got it.</summary>
        public static int Raise(Element element, TouchActionEventArgs args)
        {
            if (element == null)
            {
                throw new ArgumentNullException(nameof(element));
            }
            var effects = element.Effects.OfType<TouchEffect>().ToList();
            foreach (var effect in effects)
            {
                effect.OnTouchAction(element, args);
            }
            return effects.Count;
        }

        /// <summary>Test hook: delivers a touch to this effect's handlers, as the platform would.</summary>
        public void OnTouchAction(Element element, TouchActionEventArgs args)
        {
            if (args == null)
            {
                throw new ArgumentNullException(nameof(args));
            }
            if (!Capture && args.Type == TouchActionType.Moved && IsOutside(element, args.Location))
            {
                args = new TouchActionEventArgs(args.Id, TouchActionType.Exited, args.Location, false);
            }
            TouchAction?.Invoke(element, args);
        }

        private static bool IsOutside(Element element, TouchTrackingPoint point)
        {
            return element is VisualElement visual && visual.Width > 0 && visual.Height > 0
                && (point.X < 0 || point.Y < 0 || point.X > visual.Width || point.Y > visual.Height);
        }
    }
}
