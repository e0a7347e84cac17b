/*
 * Sets font attributes from a bound flag: true gives plain text, while false or null gives
 * italics; values of other types get plain text.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace Calnorex.Dorvenia.ValueConverters
{
    /// <summary>
    /// OperationPoFontAttributesConverter
    /// </summary>
    public class OperationPoFontAttributesConverter : IValueConverter
    {
        /// <inheritdoc />
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var defaultAttributes = FontAttributes.None;
            var italicAttributes = FontAttributes.Italic;

            switch (value)
            {
                // Null shares the false branch, so an unset value renders in italics rather than
                // plain.
                case null: return italicAttributes;
                case bool b:
                    return b ? defaultAttributes : italicAttributes;
            }

            return defaultAttributes;
        }

        /// <inheritdoc />
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotImplementedException();
    }
}
