// Stand-in for Xamarin.Essentials Connectivity: online unless DORVENIA_OFFLINE=1 or a test sets
// Connectivity.SimulatedAccess.
using System;
using System.Collections.Generic;

namespace Xamarin.Essentials
{
    /// <summary>The reach of the network.</summary>
    public enum NetworkAccess
    {
        Unknown = 0,
        None = 1,
        Local = 2,
        ConstrainedInternet = 3,
        Internet = 4
    }

    /// <summary>A kind of network link.</summary>
    public enum ConnectionProfile
    {
        Unknown = 0,
        Bluetooth = 1,
        Cellular = 2,
        Ethernet = 3,
        WiFi = 4
    }

    /// <summary>Network state of the device.</summary>
    public static class Connectivity
    {
        /// <summary>When set, the access reported whatever the environment says; null = use DORVENIA_OFFLINE.</summary>
        public static NetworkAccess? SimulatedAccess { get; set; }

        /// <summary>Internet, or None when DORVENIA_OFFLINE=1 (or SimulatedAccess when set).</summary>
        public static NetworkAccess NetworkAccess
        {
            get
            {
                if (SimulatedAccess.HasValue)
                {
                    return SimulatedAccess.Value;
                }
                var offline = Environment.GetEnvironmentVariable("DORVENIA_OFFLINE");
                return offline == "1" || string.Equals(offline, "true", StringComparison.OrdinalIgnoreCase)
                    ? NetworkAccess.None
                    : NetworkAccess.Internet;
            }
        }

        /// <summary>WiFi while there is any access, otherwise no profile.</summary>
        public static IEnumerable<ConnectionProfile> ConnectionProfiles =>
            NetworkAccess == NetworkAccess.None || NetworkAccess == NetworkAccess.Unknown
                ? Array.Empty<ConnectionProfile>()
                : new[] { ConnectionProfile.WiFi };
    }
}
