/*
 * Turns a bound flag into a text color read from the application resources on each call: true maps
 * to PrimaryColorDark, and false or null maps to PrimaryTextColor.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace Calnorex.Dorvenia.ValueConverters
{
    /// <summary>
    /// CompanyTextColorConverter
    /// </summary>
    public class CompanyTextColorConverter : IValueConverter
    {
        /// <inheritdoc />
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var primaryColor = (Color)Application.Current.Resources["PrimaryColorDark"];
            var unselectedColor = (Color)Application.Current.Resources["PrimaryTextColor"];

            switch (value)
            {
                case null: return unselectedColor;
                case bool b:
                    return b ? primaryColor : unselectedColor;
            }

            // Values that are neither null nor bool get the selected color, the same result as
            // true.
            return primaryColor;
        }

        /// <inheritdoc />
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotImplementedException();
    }
}
