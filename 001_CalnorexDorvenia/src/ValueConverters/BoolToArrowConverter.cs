/*
 * Maps a bound boolean to an arrow angle, true to 0 and false to 180; a null or non-bool value
 * makes the cast throw.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace Calnorex.Dorvenia.ValueConverters
{
    public class BoolToArrowConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return (bool) value ? 0 : 180;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
