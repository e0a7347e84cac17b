/*
 * Picks a toggle's text colour from two flags, with the same precedence as
 * ToogleStatusBackgroundColorValueConverter.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace Calnorex.Dorvenia.ValueConverters
{
    public class ToogleStatusTextColorValueConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // All three colours are looked up on every call.
            var secondaryTextColor = (Color) Application.Current.Resources["SecondaryTextColor"];
            var primaryTextColorLight = (Color) Application.Current.Resources["PrimaryTextColorLight"];
            var primaryTextColor = (Color) Application.Current.Resources["PrimaryTextColor"];

            // A true values[1] wins with PrimaryTextColorLight; otherwise a true values[0] gives
            // SecondaryTextColor, and with neither true the result is PrimaryTextColor.
            if (values[1] is bool b && b)
                return primaryTextColorLight;

            if (values[0] is bool aBoolean && aBoolean)
                return secondaryTextColor;

            return primaryTextColor;
        }

        public object[] ConvertBack(object value, Type[] targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
