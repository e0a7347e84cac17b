/*
 * Halves an image's opacity when the second bound value is true; the first value is never read.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace Calnorex.Dorvenia.ValueConverters
{
    public class ToogleStatusImageAlphaValueConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (values[1] is bool isSelected && isSelected)
                return 0.5;

            // A false or non-bool flag at index 1 keeps full opacity.
            return 1;
        }

        public object[] ConvertBack(object value, Type[] targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
