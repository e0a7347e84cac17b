/*
 * Returns false only for a double equal to zero.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace Calnorex.Dorvenia.ValueConverters
{
    public class ZeroToBoolConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Null, or anything not boxed as a double such as an int 0, becomes a null double?,
            // which is unequal to 0.0 and so yields true.
            var dValue = value as double?;
            if (dValue != 0.0)
                return true;
            else
                return false;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
