/*
 * Negates a bound bool in both directions, so it can serve two-way bindings; anything that is not
 * a bool, including null, becomes false.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace Calnorex.Dorvenia.ValueConverters
{
    /// <summary>
    /// ReverseBoolConverter
    /// </summary>
    public class ReverseBoolConverter : IValueConverter
    {
        /// <inheritdoc />
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is bool b)
                return !b;

            return false;
        }

        /// <inheritdoc />
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is bool b)
                return !b;
            // ConvertBack mirrors Convert, so a round trip of true or false returns the original
            // value.
            return false;
        }
    }
}
