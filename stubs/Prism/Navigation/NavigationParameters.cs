// Stand-in for Prism (Prism.Core/Prism.Forms, not served here): navigation parameters, the navigation mode
// carried with them, and the value conversion shared with DelegateCommand<T>.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;

namespace Prism.Navigation
{
    /// <summary>How the page receiving the parameters was reached.</summary>
    public enum NavigationMode
    {
        /// <summary>The page was created by this navigation.</summary>
        New,
        /// <summary>The page was uncovered by going back.</summary>
        Back
    }

    /// <summary>Key/value pairs passed to the pages of a navigation. A key may occur more than once.</summary>
    public interface INavigationParameters : IEnumerable<KeyValuePair<string, object>>
    {
        /// <summary>Adds a value under <paramref name="key"/>.</summary>
        void Add(string key, object value);

        /// <summary>Whether a value is stored under <paramref name="key"/>.</summary>
        bool ContainsKey(string key);

        /// <summary>Number of stored pairs.</summary>
        int Count { get; }

        /// <summary>The distinct keys.</summary>
        IEnumerable<string> Keys { get; }

        /// <summary>First value stored under <paramref name="key"/>, or null.</summary>
        object this[string key] { get; }

        /// <summary>First value under <paramref name="key"/> converted to <typeparamref name="T"/>, or default.</summary>
        T GetValue<T>(string key);

        /// <summary>All values under <paramref name="key"/> converted to <typeparamref name="T"/>.</summary>
        IEnumerable<T> GetValues<T>(string key);

        /// <summary>Gets the first value under <paramref name="key"/> if present and convertible.</summary>
        bool TryGetValue<T>(string key, out T value);
    }

    /// <summary>Default <see cref="INavigationParameters"/>; can be built from a query string ("a=1&amp;b=2").</summary>
    public class NavigationParameters : INavigationParameters
    {
        private readonly List<KeyValuePair<string, object>> _entries = new List<KeyValuePair<string, object>>();

        /// <summary>Creates an empty set.</summary>
        public NavigationParameters()
        {
        }

        /// <summary>Creates a set from a query string (leading '?' allowed; values are URL-decoded strings).</summary>
        public NavigationParameters(string query)
        {
            if (string.IsNullOrWhiteSpace(query))
            {
                return;
            }
            foreach (var pair in query.TrimStart('?').Split('&', StringSplitOptions.RemoveEmptyEntries))
            {
                var index = pair.IndexOf('=');
                var key = Uri.UnescapeDataString(index < 0 ? pair : pair.Substring(0, index));
                var value = index < 0 ? string.Empty : Uri.UnescapeDataString(pair.Substring(index + 1).Replace('+', ' '));
                _entries.Add(new KeyValuePair<string, object>(key, value));
            }
        }

        /// <summary>Set by the navigation service before the parameters reach a page.</summary>
        internal NavigationMode Mode { get; set; } = NavigationMode.New;

        /// <inheritdoc/>
        public int Count => _entries.Count;

        /// <inheritdoc/>
        public IEnumerable<string> Keys => _entries.Select(e => e.Key).Distinct().ToList();

        /// <inheritdoc/>
        public object this[string key] => _entries.FirstOrDefault(e => e.Key == key).Value;

        /// <inheritdoc/>
        public void Add(string key, object value) => _entries.Add(new KeyValuePair<string, object>(key, value));

        /// <inheritdoc/>
        public bool ContainsKey(string key) => _entries.Any(e => e.Key == key);

        /// <inheritdoc/>
        public T GetValue<T>(string key) => TryGetValue(key, out T value) ? value : default;

        /// <inheritdoc/>
        public IEnumerable<T> GetValues<T>(string key)
        {
            var result = new List<T>();
            foreach (var entry in _entries.Where(e => e.Key == key))
            {
                if (ValueConverter.TryConvert(entry.Value, typeof(T), out var converted))
                {
                    result.Add((T)converted);
                }
            }
            return result;
        }

        /// <inheritdoc/>
        public bool TryGetValue<T>(string key, out T value)
        {
            foreach (var entry in _entries.Where(e => e.Key == key))
            {
                if (ValueConverter.TryConvert(entry.Value, typeof(T), out var converted))
                {
                    value = (T)converted;
                    return true;
                }
            }
            value = default;
            return false;
        }

        /// <inheritdoc/>
        public IEnumerator<KeyValuePair<string, object>> GetEnumerator() => _entries.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        /// <summary>Copies the pairs of <paramref name="sources"/> (not their mode) into a new set with <paramref name="mode"/>.</summary>
        internal static NavigationParameters Combine(NavigationMode mode, params IEnumerable<KeyValuePair<string, object>>[] sources)
        {
            var result = new NavigationParameters { Mode = mode };
            foreach (var source in sources.Where(s => s != null))
            {
                result._entries.AddRange(source);
            }
            return result;
        }
    }

    /// <summary>Extensions on <see cref="INavigationParameters"/>.</summary>
    public static class NavigationParametersExtensions
    {
        /// <summary>Whether the receiving page was reached by a new navigation or by going back.</summary>
        public static NavigationMode GetNavigationMode(this INavigationParameters parameters)
        {
            return parameters is NavigationParameters own ? own.Mode : NavigationMode.New;
        }
    }

    /// <summary>Converts navigation and command parameter values (often query-string text) to a target type.</summary>
    internal static class ValueConverter
    {
        /// <summary>Converts <paramref name="value"/> to <paramref name="type"/>; null gives the type's default.</summary>
        public static bool TryConvert(object value, Type type, out object result)
        {
            var underlying = Nullable.GetUnderlyingType(type) ?? type;
            result = null;
            if (value == null)
            {
                result = type.IsValueType && Nullable.GetUnderlyingType(type) == null ? Activator.CreateInstance(type) : null;
                return true;
            }
            if (type.IsInstanceOfType(value))
            {
                result = value;
                return true;
            }
            try
            {
                if (underlying.IsEnum)
                {
                    result = value is string s ? Enum.Parse(underlying, s, true) : Enum.ToObject(underlying, value);
                    return true;
                }
                if (value is string text)
                {
                    var converter = TypeDescriptor.GetConverter(underlying);
                    if (converter.CanConvertFrom(typeof(string)))
                    {
                        result = converter.ConvertFromInvariantString(text);
                        return true;
                    }
                }
                if (value is IConvertible && typeof(IConvertible).IsAssignableFrom(underlying))
                {
                    result = Convert.ChangeType(value, underlying, CultureInfo.InvariantCulture);
                    return true;
                }
            }
            catch (Exception ex) when (ex is FormatException || ex is InvalidCastException || ex is ArgumentException
                || ex is OverflowException || ex is NotSupportedException)
            {
            }
            result = null;
            return false;
        }
    }
}
