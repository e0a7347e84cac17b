// Stand-in for Plugin.CurrentActivity (not served here): one simulated foreground activity, replaceable
// by a test.
using Android.App;

namespace Plugin.CurrentActivity
{
    /// <summary>Tracks the foreground activity.</summary>
    public class CurrentActivityImplementation
    {
        /// <summary>The foreground activity (a simulated one by default).</summary>
        public Activity Activity { get; set; } = new Activity();
    }

    /// <summary>Entry point of the plugin.</summary>
    public static class CrossCurrentActivity
    {
        /// <summary>The tracker of this process.</summary>
        public static CurrentActivityImplementation Current { get; } = new CurrentActivityImplementation();
    }
}
