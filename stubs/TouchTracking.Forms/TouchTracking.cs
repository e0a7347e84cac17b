// Stand-in for TouchTracking (not served here): the touch event types shared by the platforms.
using System;

namespace TouchTracking
{
    /// <summary>The phase of a touch.</summary>
    public enum TouchActionType
    {
        Entered,
        Pressed,
        Moved,
        Released,
        Exited,
        Cancelled
    }

    /// <summary>A point in the element's coordinates (device-independent units).</summary>
    public readonly struct TouchTrackingPoint
    {
        /// <summary>Creates a point.</summary>
        public TouchTrackingPoint(float x, float y)
        {
            X = x;
            Y = y;
        }

        public float X { get; }

        public float Y { get; }

        public override string ToString() => $"({X}, {Y})";
    }

    /// <summary>One touch event.</summary>
    public class TouchActionEventArgs : EventArgs
    {
        /// <summary>Creates a touch event of finger <paramref name="id"/>.</summary>
        public TouchActionEventArgs(long id, TouchActionType type, TouchTrackingPoint location, bool isInContact)
        {
            Id = id;
            Type = type;
            Location = location;
            IsInContact = isInContact;
        }

        /// <summary>Which finger.</summary>
        public long Id { get; }

        public TouchActionType Type { get; }

        public TouchTrackingPoint Location { get; }

        /// <summary>Whether the finger touches the screen.</summary>
        public bool IsInContact { get; }
    }

    /// <summary>Handles a touch event; the sender is the element the effect is attached to.</summary>
    public delegate void TouchActionEventHandler(object sender, TouchActionEventArgs args);
}
