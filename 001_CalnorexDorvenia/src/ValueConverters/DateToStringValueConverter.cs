/*
 * Formats a DateTime as day/month/year hour:minute text and parses such text back, writing
 * failures to the console instead of raising them.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace Calnorex.Dorvenia.ValueConverters
{
    /// <summary>
    /// convert date to string of format "dd/MM/yyyy HH:mm"
    /// </summary>
    public class DateToStringValueConverter : IValueConverter
    {
        /// <inheritdoc/>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                if (value is DateTime date)
                {
                    // No format provider is passed, so the current culture supplies the separators
                    // that '/' and ':' stand for, while ConvertBack parses with the invariant
                    // culture's separators.
                    return date.ToString("dd/MM/yyyy HH:mm");
                }
            }
            catch (Exception ex)
            {
                System.Console.WriteLine(ex);
            }
            // Non-DateTime input, including null, yields null.
            return null;
        }

        /// <inheritdoc/>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                // Text must match the pattern exactly, with day and month as two digits each and
                // hours on a 24-hour clock. A null, non-string or mismatched value lands in the
                // catch.
                return DateTime.ParseExact((string)value, "dd/MM/yyyy HH:mm", CultureInfo.InvariantCulture);
            }
            catch (Exception ex)
            {
                System.Console.WriteLine(ex);
                // On failure the original value is returned unchanged instead of a DateTime.
                return value;
            }
        }
    }
}
