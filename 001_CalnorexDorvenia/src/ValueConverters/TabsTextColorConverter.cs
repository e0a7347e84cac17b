/*
 * Chooses a tab's text colour from the bound selection flag, reading the resources on each call so
 * a palette applied by ApplyAgriTheme or ApplyTCTheme shows at once.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace Calnorex.Dorvenia.ValueConverters
{
    public class TabsTextColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // PrimaryColorDark is the selected-tab text colour.
            var selectedColor = (Color) Application.Current.Resources["PrimaryColorDark"];
            var unselectedColor = (Color) Application.Current.Resources["PrimaryTextColorLight"];

            // Null is treated as unselected.
            if (value == null )
                return unselectedColor;

            if ( value is bool isSelected)
                return isSelected ? selectedColor : unselectedColor;

            // Any other non-bool value falls through to the selected colour.
            return selectedColor;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
