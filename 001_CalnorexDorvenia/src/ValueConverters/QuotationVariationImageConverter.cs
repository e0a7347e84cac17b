using System;
using System.Globalization;
using Xamarin.Forms;

namespace Calnorex.Dorvenia.ValueConverters
{
    /// <summary>
    /// Maps a quotation variation to the name of its trend image: up (positive), down (negative)
    /// or flat (zero).
    /// </summary>
    public class QuotationVariationImageConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var variation = value == null ? 0d : System.Convert.ToDouble(value, culture);
            return variation > 0 ? "trending_up" : variation < 0 ? "trending_down" : "trending_flat";
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotImplementedException();
    }
}
