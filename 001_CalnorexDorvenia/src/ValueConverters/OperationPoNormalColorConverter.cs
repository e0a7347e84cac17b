/*
 * Picks a text color from a bound flag: true gives PrimaryTextColor, and false or null gives
 * PrimaryTextColorMedium.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace Calnorex.Dorvenia.ValueConverters
{
    public class OperationPoNormalColorConverter : IValueConverter
    {
        /// <inheritdoc />
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var blackColor = (Color)Application.Current.Resources["PrimaryTextColor"];
            var greyColor = (Color)Application.Current.Resources["PrimaryTextColorMedium"];

            switch (value)
            {
                case null: return greyColor;
                case bool b:
                    return b ? blackColor : greyColor;
            }

            // Any non-bool value is treated the same as true.
            return blackColor;
        }

        /// <inheritdoc />
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotImplementedException();
    }
}
