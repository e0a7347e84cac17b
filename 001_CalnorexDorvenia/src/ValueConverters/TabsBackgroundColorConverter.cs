using System;
using System.Globalization;
using Xamarin.Forms;

namespace Calnorex.Dorvenia.ValueConverters
{
    /// <summary>
    /// Selected tabs get PrimaryColorLight, unselected or null get BackgroundColor.
    /// </summary>
    public class TabsBackgroundColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Both resource lookups run on every call and throw if either key is missing, even for
            // null input.
            var primaryColorLightResKey = (Color) Application.Current.Resources["PrimaryColorLight"];
            var backgroundColorResKey = (Color) Application.Current.Resources["BackgroundColor"];
            var isSelected = default(bool);

            if (value == null )
                return backgroundColorResKey;
            
            if ( value is bool)
            {
                isSelected = (bool) value;
                return isSelected ? primaryColorLightResKey : backgroundColorResKey;
            }

            // A non-null value that is not a bool is treated like a selected tab.
            return primaryColorLightResKey;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
