using System;
using System.Globalization;
using Xamarin.Forms;

namespace Calnorex.Dorvenia.ValueConverters
{
    public class TabsTextColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Despite the variable name, this reads PrimaryColorDark, which is the selected-tab
            // text colour.
            var primaryColorLightResKey = (Color) Application.Current.Resources["PrimaryColorDark"];
            var primaryTextColorLight = (Color) Application.Current.Resources["PrimaryTextColorLight"];
            var isSelected = default(bool);

            if (value == null )
                return primaryTextColorLight;

            if ( value is bool)
            {
                isSelected = (bool) value;
                return isSelected ? primaryColorLightResKey : primaryTextColorLight;
            }

            // A non-null value that is not a bool gets the selected-tab colour, not the unselected
            // one.
            return primaryColorLightResKey;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
