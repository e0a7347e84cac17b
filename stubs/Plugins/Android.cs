// Stand-in for the few Android members that 002's DeviceHelper and StatusBarStyleManager call (no
// Android runtime here): a simulated device whose window records its flags and status-bar colour.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Android.Graphics
{
    /// <summary>An ARGB colour.</summary>
    public readonly struct Color : IEquatable<Color>
    {
        private static readonly Dictionary<string, uint> _named = new Dictionary<string, uint>(StringComparer.OrdinalIgnoreCase)
        {
            ["black"] = 0xFF000000, ["white"] = 0xFFFFFFFF, ["red"] = 0xFFFF0000, ["green"] = 0xFF00FF00,
            ["blue"] = 0xFF0000FF, ["yellow"] = 0xFFFFFF00, ["gray"] = 0xFF888888, ["transparent"] = 0x00000000
        };

        /// <summary>Creates a colour from its components.</summary>
        public Color(int r, int g, int b, int a)
        {
            A = (byte)a;
            R = (byte)r;
            G = (byte)g;
            B = (byte)b;
        }

        public byte A { get; }

        public byte R { get; }

        public byte G { get; }

        public byte B { get; }

        /// <summary>Parses "#RRGGBB", "#AARRGGBB" or a basic colour name; throws ArgumentException otherwise.</summary>
        public static Color ParseColor(string colorString)
        {
            var text = colorString?.Trim() ?? throw new ArgumentNullException(nameof(colorString));
            uint argb;
            if (text.StartsWith("#", StringComparison.Ordinal) && (text.Length == 7 || text.Length == 9)
                && uint.TryParse(text.Substring(1), NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out argb))
            {
                if (text.Length == 7)
                {
                    argb |= 0xFF000000;
                }
            }
            else if (!_named.TryGetValue(text, out argb))
            {
                throw new ArgumentException("Unknown color: " + colorString, nameof(colorString));
            }
            return new Color((int)((argb >> 16) & 0xFF), (int)((argb >> 8) & 0xFF), (int)(argb & 0xFF), (int)(argb >> 24));
        }

        /// <summary>The colour as a packed ARGB int.</summary>
        public int ToArgb() => (A << 24) | (R << 16) | (G << 8) | B;

        public bool Equals(Color other) => ToArgb() == other.ToArgb();

        public override bool Equals(object obj) => obj is Color other && Equals(other);

        public override int GetHashCode() => ToArgb();

        public static bool operator ==(Color left, Color right) => left.Equals(right);

        public static bool operator !=(Color left, Color right) => !left.Equals(right);

        /// <summary>"#AARRGGBB".</summary>
        public override string ToString() => $"#{A:X2}{R:X2}{G:X2}{B:X2}";
    }
}

namespace Android.OS
{
    /// <summary>Android API levels.</summary>
    public enum BuildVersionCodes
    {
        Lollipop = 21,
        M = 23,
        N = 24,
        O = 26,
        P = 28,
        Q = 29,
        R = 30,
        S = 31,
        Tiramisu = 33
    }

    /// <summary>Information about the build.</summary>
    public static class Build
    {
        /// <summary>Version information.</summary>
        public static class VERSION
        {
            /// <summary>The API level of the simulated device (settable; default 33).</summary>
            public static BuildVersionCodes SdkInt { get; set; } = BuildVersionCodes.Tiramisu;
        }
    }
}

namespace Android.Content
{
    /// <summary>Access to the device's settings providers.</summary>
    public class ContentResolver
    {
    }

    /// <summary>An app environment.</summary>
    public class Context
    {
        /// <summary>The content resolver of this context.</summary>
        public ContentResolver ContentResolver { get; } = new ContentResolver();
    }
}

namespace Android.App
{
    /// <summary>The running application.</summary>
    public static class Application
    {
        /// <summary>The application context.</summary>
        public static Android.Content.Context Context { get; set; } = new Android.Content.Context();
    }

    /// <summary>A screen of the app, owning a window.</summary>
    public class Activity : Android.Content.Context
    {
        /// <summary>The activity's window.</summary>
        public Android.Views.Window Window { get; } = new Android.Views.Window();
    }
}

namespace Android.Provider
{
    /// <summary>System settings.</summary>
    public static class Settings
    {
        /// <summary>Secure system settings.</summary>
        public static class Secure
        {
            /// <summary>Key of the device's 64-bit id, as hex.</summary>
            public const string AndroidId = "android_id";

            /// <summary>
            /// Reads a secure setting. android_id is DORVENIA_ANDROID_ID, else 16 hex digits derived from
            /// /etc/machine-id (or the host name), so it is stable on one machine; other keys are null.
            /// </summary>
            public static string GetString(Android.Content.ContentResolver resolver, string name)
            {
                if (resolver == null)
                {
                    throw new ArgumentNullException(nameof(resolver));
                }
                if (name != AndroidId)
                {
                    return null;
                }
                var configured = Environment.GetEnvironmentVariable("DORVENIA_ANDROID_ID");
                if (!string.IsNullOrWhiteSpace(configured))
                {
                    return configured.Trim();
                }
                var seed = File.Exists("/etc/machine-id") ? File.ReadAllText("/etc/machine-id").Trim() : Environment.MachineName;
                var hash = SHA256.HashData(Encoding.UTF8.GetBytes("android_id:" + seed));
                return Convert.ToHexString(hash, 0, 8).ToLowerInvariant();
            }
        }
    }
}

namespace Android.Views
{
    /// <summary>Window flags.</summary>
    [Flags]
    public enum WindowManagerFlags
    {
        Fullscreen = 0x00000400,
        TranslucentStatus = 0x04000000,
        DrawsSystemBarBackgrounds = unchecked((int)0x80000000)
    }

    /// <summary>System UI visibility flags of a view.</summary>
    [Flags]
    public enum StatusBarVisibility
    {
        Visible = 0,
        Hidden = 1
    }

    /// <summary>A view; only the top (decor) view of a window is simulated.</summary>
    public class View
    {
        /// <summary>The system UI visibility asked for by this view.</summary>
        public StatusBarVisibility SystemUiVisibility { get; set; }
    }

    /// <summary>A window: keeps its flags and status-bar colour for tests to read.</summary>
    public class Window
    {
        /// <summary>The top view of the window.</summary>
        public View DecorView { get; } = new View();

        /// <summary>Test hook: the current window flags.</summary>
        public WindowManagerFlags Flags { get; private set; }

        /// <summary>Test hook: the status-bar colour last set (null until set).</summary>
        public Android.Graphics.Color? StatusBarColor { get; private set; }

        /// <summary>Test hook: raised when the status-bar colour is set.</summary>
        public event EventHandler<Android.Graphics.Color> StatusBarColorChanged;

        public void AddFlags(WindowManagerFlags flags)
        {
            Flags |= flags;
        }

        public void ClearFlags(WindowManagerFlags flags)
        {
            Flags &= ~flags;
        }

        /// <summary>Sets the status-bar colour (Android draws it only with DrawsSystemBarBackgrounds).</summary>
        public void SetStatusBarColor(Android.Graphics.Color color)
        {
            StatusBarColor = color;
            StatusBarColorChanged?.Invoke(this, color);
        }
    }
}
