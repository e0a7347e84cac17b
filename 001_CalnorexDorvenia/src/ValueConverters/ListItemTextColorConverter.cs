/*
 * Colors list item text: true gives PrimaryColorDark, false or null gives the normal text color,
 * and any non-empty converter parameter swaps that normal color for PrimaryTextColorMedium.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace Calnorex.Dorvenia.ValueConverters
{
    /// <summary>
    /// ListItemTextColorConverter
    /// </summary>
    public class ListItemTextColorConverter : IValueConverter
    {
        /// <inheritdoc />
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var primaryColor = (Color)Application.Current.Resources["PrimaryColorDark"];
            var primaryTextColor = (Color)Application.Current.Resources["PrimaryTextColor"];

            // Only whether the parameter's string form is non-empty matters, not its content, so
            // parameters "x" and "1" both select the medium color.
            if (!string.IsNullOrEmpty(parameter?.ToString()))
               primaryTextColor = (Color)Application.Current.Resources["PrimaryTextColorMedium"];

            switch (value)
            {
                case null: return primaryTextColor;
                case bool b:
                    return b ? primaryColor : primaryTextColor;
            }

            // Non-bool values get the selected color.
            return primaryColor;
        }

        /// <inheritdoc />
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotImplementedException();
    }
}
