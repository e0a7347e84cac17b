/*
 * Picks a toggle's background from two bound flags, values[0] for parent visibility and values[1]
 * for selection.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace Calnorex.Dorvenia.ValueConverters
{
    public class ToogleStatusBackgroundColorValueConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Resources are read per call, so the PrimaryColor variant last set by ThemeManager is
            // used.
            var primaryColor = (Color) Application.Current.Resources["PrimaryColor"];
            var disabledColor = (Color) Application.Current.Resources["SeparatorColor"];
            var notDisabledColor = Color.White;

            // Selection wins, so a selected toggle is SeparatorColor even when the parent is
            // visible; with neither flag set the result is white.
            if (values[1] is bool isSelected && isSelected)
                return disabledColor;
            
            if (values[0] is bool isParentVisible && isParentVisible)
                return primaryColor;

            return notDisabledColor;
        }

        public object[] ConvertBack(object value, Type[] targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
