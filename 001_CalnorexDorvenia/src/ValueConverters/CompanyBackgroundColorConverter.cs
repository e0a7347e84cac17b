/*
 * Turns a bound flag into a background color from the application resources: true gives
 * PrimaryColorLight, and false or null gives PrimaryTextColorVeryLight.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace Calnorex.Dorvenia.ValueConverters
{
    /// <summary>
    /// CompanyBackgroundColorConverter
    /// </summary>
    public class CompanyBackgroundColorConverter : IValueConverter
    {
        /// <inheritdoc />
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {

            // Both colors are read and cast on every call, before the value is examined, so each
            // key must hold a Color even when it is not the one returned.
            var primaryColor = (Color)Application.Current.Resources["PrimaryColorLight"];
            var primaryTextColorVeryLight = (Color)Application.Current.Resources["PrimaryTextColorVeryLight"];

            switch (value)
            {
                case null: return primaryTextColorVeryLight;
                case bool b:
                    return b ? primaryColor : primaryTextColorVeryLight;
            }

            // Any value that is neither null nor bool, such as a string, falls through to the
            // primary color.
            return primaryColor;
        }

        /// <inheritdoc />
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotImplementedException();
    }
}
