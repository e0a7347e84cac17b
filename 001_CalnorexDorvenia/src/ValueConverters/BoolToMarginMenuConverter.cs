using System;
using System.Globalization;
using Xamarin.Forms;

namespace Calnorex.Dorvenia.ValueConverters
{
    /// <summary>
    /// Maps a menu item's IsIndented flag to its margin: indented items are shifted to the right.
    /// </summary>
    public class BoolToMarginMenuConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is true ? new Thickness(30, 0, 0, 0) : new Thickness(0);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotImplementedException();
    }
}
