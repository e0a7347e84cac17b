// Stand-in for Xamarin.Essentials Preferences and SecureStorage (the served package throws here):
// key/value pairs kept in JSON files in FileSystem.AppDataDirectory, safe across threads and processes.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    /// <summary>
    /// A string dictionary persisted in one JSON file. Each read reloads the file when another process
    /// changed it; each write is done under an exclusive lock file and replaces the file atomically.
    /// </summary>
    internal sealed class JsonStore
    {
        private static readonly Dictionary<string, JsonStore> _stores = new Dictionary<string, JsonStore>();
        private readonly object _gate = new object();
        private readonly string _fileName;
        private Dictionary<string, string> _values = new Dictionary<string, string>();
        private string _loadedPath;
        private DateTime _loadedStamp;

        private JsonStore(string fileName)
        {
            _fileName = fileName;
        }

        /// <summary>Returns the store kept in the given file of the app data folder.</summary>
        public static JsonStore For(string fileName)
        {
            lock (_stores)
            {
                if (!_stores.TryGetValue(fileName, out var store))
                {
                    store = new JsonStore(fileName);
                    _stores[fileName] = store;
                }
                return store;
            }
        }

        /// <summary>Reads a value, or returns <paramref name="defaultValue"/> when missing or unreadable.</summary>
        public T Get<T>(string key, T defaultValue, Func<string, T> parse)
        {
            lock (_gate)
            {
                Refresh(FilePath());
                if (key == null || !_values.TryGetValue(key, out var text) || text == null)
                {
                    return defaultValue;
                }
                try
                {
                    return parse(text);
                }
                catch (FormatException)
                {
                    return defaultValue;
                }
                catch (OverflowException)
                {
                    return defaultValue;
                }
            }
        }

        /// <summary>Stores a value (null removes the key) and writes the file.</summary>
        public void Set(string key, string value)
        {
            if (key == null)
            {
                throw new ArgumentNullException(nameof(key));
            }
            lock (_gate)
            {
                var path = FilePath();
                using (AcquireFileLock(path))
                {
                    Refresh(path);
                    if (value == null)
                    {
                        _values.Remove(key);
                    }
                    else
                    {
                        _values[key] = value;
                    }
                    var temp = path + "." + Environment.ProcessId + ".tmp";
                    File.WriteAllText(temp, JsonSerializer.Serialize(_values, new JsonSerializerOptions { WriteIndented = true }));
                    if (!OperatingSystem.IsWindows())
                    {
                        File.SetUnixFileMode(temp, UnixFileMode.UserRead | UnixFileMode.UserWrite);
                    }
                    File.Move(temp, path, true);
                    _loadedStamp = File.GetLastWriteTimeUtc(path);
                }
            }
        }

        private string FilePath()
        {
            return Path.Combine(FileSystem.AppDataDirectory, _fileName);
        }

        private void Refresh(string path)
        {
            var stamp = File.Exists(path) ? File.GetLastWriteTimeUtc(path) : DateTime.MinValue;
            if (path == _loadedPath && stamp == _loadedStamp)
            {
                return;
            }
            _values = stamp == DateTime.MinValue
                ? new Dictionary<string, string>()
                : JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(path)) ?? new Dictionary<string, string>();
            _loadedPath = path;
            _loadedStamp = stamp;
        }

        private static FileStream AcquireFileLock(string path)
        {
            for (var attempt = 0; ; attempt++)
            {
                try
                {
                    return new FileStream(path + ".lock", FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.None, 1, FileOptions.DeleteOnClose);
                }
                catch (IOException) when (attempt < 200)
                {
                    Thread.Sleep(10);
                }
            }
        }
    }

    /// <summary>Persistent app preferences, kept in preferences.json of the app data folder.</summary>
    public static class Preferences
    {
        private static JsonStore Store => JsonStore.For("preferences.json");

        /// <summary>Gets a string, or the default when the key is missing.</summary>
        public static string Get(string key, string defaultValue) => Store.Get(key, defaultValue, s => s);

        /// <summary>Gets a bool, or the default when the key is missing.</summary>
        public static bool Get(string key, bool defaultValue) => Store.Get(key, defaultValue, bool.Parse);

        /// <summary>Gets an int, or the default when the key is missing.</summary>
        public static int Get(string key, int defaultValue) => Store.Get(key, defaultValue, s => int.Parse(s, CultureInfo.InvariantCulture));

        /// <summary>Gets a long, or the default when the key is missing.</summary>
        public static long Get(string key, long defaultValue) => Store.Get(key, defaultValue, s => long.Parse(s, CultureInfo.InvariantCulture));

        /// <summary>Gets a double, or the default when the key is missing.</summary>
        public static double Get(string key, double defaultValue) => Store.Get(key, defaultValue, s => double.Parse(s, CultureInfo.InvariantCulture));

        /// <summary>Gets a DateTime (kind kept), or the default when the key is missing.</summary>
        public static DateTime Get(string key, DateTime defaultValue) => Store.Get(key, defaultValue, s => DateTime.Parse(s, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind));

        /// <summary>Sets a string; null removes the key.</summary>
        public static void Set(string key, string value) => Store.Set(key, value);

        /// <summary>Sets a bool.</summary>
        public static void Set(string key, bool value) => Store.Set(key, value.ToString(CultureInfo.InvariantCulture));

        /// <summary>Sets an int.</summary>
        public static void Set(string key, int value) => Store.Set(key, value.ToString(CultureInfo.InvariantCulture));

        /// <summary>Sets a long.</summary>
        public static void Set(string key, long value) => Store.Set(key, value.ToString(CultureInfo.InvariantCulture));

        /// <summary>Sets a double.</summary>
        public static void Set(string key, double value) => Store.Set(key, value.ToString("R", CultureInfo.InvariantCulture));

        /// <summary>Sets a DateTime (round-trip format).</summary>
        public static void Set(string key, DateTime value) => Store.Set(key, value.ToString("O", CultureInfo.InvariantCulture));
    }

    /// <summary>Secret strings, kept in securestorage.json (owner-only file mode) of the app data folder.</summary>
    public static class SecureStorage
    {
        private static JsonStore Store => JsonStore.For("securestorage.json");

        /// <summary>Gets the value of a key, or null when it is missing.</summary>
        public static Task<string> GetAsync(string key) => Task.Run(() => Store.Get<string>(key, null, s => s));

        /// <summary>Stores a value; a null value is refused, as on the devices.</summary>
        public static Task SetAsync(string key, string value)
        {
            if (value == null)
            {
                throw new ArgumentNullException(nameof(value));
            }
            return Task.Run(() => Store.Set(key, value));
        }
    }
}
