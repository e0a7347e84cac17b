// Stand-in for Microsoft.AppCenter Analytics (not served here): nothing is sent; each tracked event is
// kept in Analytics.TrackedEvents and announced by Analytics.EventTracked.
using System;
using System.Collections.Generic;

namespace Microsoft.AppCenter.Analytics
{
    /// <summary>One tracked event.</summary>
    public sealed class TrackedEvent
    {
        internal TrackedEvent(string name, IDictionary<string, string> properties)
        {
            Name = name;
            Properties = new Dictionary<string, string>(properties ?? new Dictionary<string, string>());
            Time = DateTime.Now;
        }

        public string Name { get; }

        public IReadOnlyDictionary<string, string> Properties { get; }

        public DateTime Time { get; }
    }

    /// <summary>Usage analytics.</summary>
    public static class Analytics
    {
        private static readonly List<TrackedEvent> _events = new List<TrackedEvent>();

        /// <summary>Test hook: raised for each event tracked.</summary>
        public static event EventHandler<TrackedEvent> EventTracked;

        /// <summary>Test hook: the events tracked, oldest first.</summary>
        public static IReadOnlyList<TrackedEvent> TrackedEvents
        {
            get
            {
                lock (_events)
                {
                    return _events.ToArray();
                }
            }
        }

        /// <summary>Tracks an event with optional string properties.</summary>
        public static void TrackEvent(string name, IDictionary<string, string> properties = null)
        {
            if (string.IsNullOrEmpty(name))
            {
                throw new ArgumentException("An event needs a name.", nameof(name));
            }
            var tracked = new TrackedEvent(name, properties);
            lock (_events)
            {
                _events.Add(tracked);
            }
            EventTracked?.Invoke(null, tracked);
        }

        /// <summary>Test hook: forgets the tracked events.</summary>
        public static void Clear()
        {
            lock (_events)
            {
                _events.Clear();
            }
        }
    }
}
