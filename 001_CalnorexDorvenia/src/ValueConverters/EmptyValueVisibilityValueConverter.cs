/*
 * Returns whether a bound value has content: null is false, text must be non-blank, boxed long,
 * int and double values are always present, and object sequences must hold at least one item.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Xamarin.Forms;

namespace Calnorex.Dorvenia.ValueConverters
{
    public class EmptyValueVisibilityValueConverter : IValueConverter
    {
        /// <inheritdoc />
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is null)
                return false;

            if (value is string)
            {
                return !string.IsNullOrWhiteSpace(value.ToString());
            }

            // A nullable with a value is boxed as the plain number and a null one is caught above,
            // so any value reaching this check returns true.
            if (value is long?)
            {
                return ((long?)value).HasValue;
            }

            if (value is int?)
            {
                return ((int?)value).HasValue;
            }

            if (value is double?)
            {
                return ((double?)value).HasValue;
            }

            // Covariance lets a List<string> match IEnumerable<object>, but a List<int> does not
            // match, so it falls through to the last return.
            if (value is IEnumerable<object> list)
            {
                return list != null ? list.Any() : false;
            }

            // Any other type, such as a bool, is returned as-is, so a bool passes straight through
            // and other objects reach the binding unconverted.
            return value;
        }

        /// <inheritdoc />
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => value;
    }
}
