/*
 * Colors a button as active or disabled: a non-blank string or true gives AgriPrimaryColor, while
 * null, a blank string or false gives SeparatorColor.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace Calnorex.Dorvenia.ValueConverters
{
    /// <summary>
    /// DisabledButtonColorValueConverter
    /// </summary>
    public class DisabledButtonColorValueConverter : IValueConverter
    {
        /// <inheritdoc />
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            Color actifColor = (Color)Application.Current.Resources["AgriPrimaryColor"];
            Color desactivColor = (Color)Application.Current.Resources["SeparatorColor"];

            switch (value)
            {
                case null: return desactivColor;
                case string b:
                    {
                        // Whitespace-only text counts as empty, so "  " shows the disabled color.
                        return string.IsNullOrWhiteSpace(b) ? desactivColor : actifColor;
                    }
                case bool b:
                    {
                        return b ? actifColor : desactivColor;
                    }
            }

            // Values of other types, such as a number, are treated as active.
            return actifColor;
        }

        /// <inheritdoc />
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // ConvertBack hands the color back unchanged rather than reversing the mapping.
            return value;
        }
    }
}
