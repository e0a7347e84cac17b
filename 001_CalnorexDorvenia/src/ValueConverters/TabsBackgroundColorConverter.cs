/*
 * Chooses a tab's background, PrimaryColorLight when the bound value is true and BackgroundColor
 * when it is false or null.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace Calnorex.Dorvenia.ValueConverters
{
    public class TabsBackgroundColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Both colours are read on every call, so a palette applied by ThemeManager shows on
            // the next conversion.
            var selectedColor = (Color) Application.Current.Resources["PrimaryColorLight"];
            var unselectedColor = (Color) Application.Current.Resources["BackgroundColor"];

            if (value == null )
                return unselectedColor;
            
            if ( value is bool isSelected)
                return isSelected ? selectedColor : unselectedColor;

            // Any non-null, non-bool value counts as selected.
            return selectedColor;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
