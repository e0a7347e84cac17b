// Stand-in for Xamarin.Essentials FileSystem and AppInfo: the app folders live under
// DORVENIA_APPDATA (default ~/.local/share/calnorex-dorvenia); the version comes from DORVENIA_APP_VERSION.
using System;
using System.IO;

namespace Xamarin.Essentials
{
    /// <summary>The app's private folders, created on demand.</summary>
    public static class FileSystem
    {
        /// <summary>DORVENIA_APPDATA, or ~/.local/share/calnorex-dorvenia.</summary>
        public static string AppDataDirectory
        {
            get
            {
                var path = Environment.GetEnvironmentVariable("DORVENIA_APPDATA");
                if (string.IsNullOrWhiteSpace(path))
                {
                    var home = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
                    path = Path.Combine(home, ".local", "share", "calnorex-dorvenia");
                }
                return Directory.CreateDirectory(path).FullName;
            }
        }

        /// <summary>The "cache" folder under the app data folder.</summary>
        public static string CacheDirectory => Directory.CreateDirectory(Path.Combine(AppDataDirectory, "cache")).FullName;
    }

    /// <summary>Identity and version of the app.</summary>
    public static class AppInfo
    {
        /// <summary>The Android package name.</summary>
        public static string PackageName => "com.calnorex.dorvenia";

        /// <summary>The display name.</summary>
        public static string Name => "Dorvenia";

        /// <summary>DORVENIA_APP_VERSION, or 1.0.0.</summary>
        public static string VersionString
        {
            get
            {
                var version = Environment.GetEnvironmentVariable("DORVENIA_APP_VERSION");
                return string.IsNullOrWhiteSpace(version) ? "1.0.0" : version.Trim();
            }
        }

        /// <summary>The build number.</summary>
        public static string BuildString => "1";
    }
}
