/*
 * Picks a color resource for a delivery quality item from an integer index from 0 to 4, where each
 * index names its own color key. Null, other numbers and non-int values fall back to HumColor.
 */
using System;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Calnorex.Dorvenia.ValueConverters
{
    /// <summary>
    /// DeliveryQualityItemColorValueConverter
    /// </summary>
    public class DeliveryQualityItemColorValueConverter : IValueConverter
    {
        /// <inheritdoc />
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is null)
                return (Color)Application.Current.Resources["HumColor"];

            if (value is int asInt)
            {
                // The index maps 0 to HumColor, 1 to ImpColor, 2 to PsColor, 3 to ProtColor and 4
                // to CalColor; negative or larger numbers, such as 5, take the default HumColor.
                switch (asInt)
                {
                    case 0: return (Color)Application.Current.Resources["HumColor"];
                    case 1: return (Color)Application.Current.Resources["ImpColor"];
                    case 2: return (Color)Application.Current.Resources["PsColor"];
                    case 3: return (Color)Application.Current.Resources["ProtColor"];
                    case 4: return (Color)Application.Current.Resources["CalColor"];
                    default: return (Color)Application.Current.Resources["HumColor"];
                }
            }


            // A non-int value, such as a boxed long or the string "2", does not match the int
            // pattern and also gets HumColor.
            return (Color)Application.Current.Resources["HumColor"];
        }

        /// <inheritdoc />
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) => throw new NotImplementedException();
    }
}
