/*
 * Turns a bound flag into a text color: true gives OpeTermeColorRed, and false or null gives
 * PrimaryTextColorMedium, with both read from resources on each call.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace Calnorex.Dorvenia.ValueConverters
{
    public class OperationPoColorConverter : IValueConverter
    {
        /// <inheritdoc />
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var redColor = (Color)Application.Current.Resources["OpeTermeColorRed"];
            var greyColor = (Color)Application.Current.Resources["PrimaryTextColorMedium"];

            switch (value)
            {
                case null: return greyColor;
                case bool b:
                    return b ? redColor : greyColor;
            }

            // Non-bool values take the red color, the same result as true.
            return redColor;
        }

        /// <inheritdoc />
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotImplementedException();
    }
}
