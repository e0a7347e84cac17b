/*
 * Colors a button from a bool alone: true gives AgriPrimaryColor from the resources, while false
 * or null gives a fixed hex color built in code rather than read from a resource.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace Calnorex.Dorvenia.ValueConverters
{
    /// <summary>
    /// DisabledvalidateButtonColorValueConverter
    /// </summary>
    public class DisabledvalidateButtonColorValueConverter : IValueConverter
    {
        /// <inheritdoc />
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            Color actifColor = (Color)Application.Current.Resources["AgriPrimaryColor"];
            Color desactivColor = Color.FromHex("#757575");

            switch (value)
            {
                case null: return desactivColor;
                case bool b:
                    {
                        return b ? actifColor : desactivColor;
                    }
            }

            // Strings and other non-bool values count as active here, unlike in
            // DisabledButtonColorValueConverter, which checks strings for content.
            return actifColor;
        }

        /// <inheritdoc />
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The value is passed back untouched.
            return value;
        }
    }
}
