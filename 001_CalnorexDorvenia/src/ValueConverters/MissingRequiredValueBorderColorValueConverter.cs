/*
 * Gives a border color that turns red when a required value is missing: null or false is the error
 * case, while true or any other value gets the normal border.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace Calnorex.Dorvenia.ValueConverters
{
    /// <summary>
    /// MissingRequiredValueBorderColorValueConverter
    /// </summary>
    public class MissingRequiredValueBorderColorValueConverter : IValueConverter
    {
        /// <inheritdoc />
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var primaryColor = (Color)Application.Current.Resources["PrimaryTextColorLight"];
            var errorColor = Color.Red;

            // Any non-empty parameter switches the normal border to transparent, so only the error
            // state stays visible.
            if (!string.IsNullOrEmpty(parameter?.ToString()))
            {
                primaryColor = Color.Transparent;
            }

            switch (value)
            {
                case null: return errorColor;
                case bool b:
                    if (!b)
                        return errorColor;
                    // true breaks out to the shared return below instead of returning inside the
                    // switch.
                    break;
            }

            return primaryColor;
        }

        /// <inheritdoc />
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotImplementedException();
    }
}
