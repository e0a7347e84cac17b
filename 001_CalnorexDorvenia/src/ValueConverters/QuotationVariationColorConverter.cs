using System;
using System.Globalization;
using Xamarin.Forms;

namespace Calnorex.Dorvenia.ValueConverters
{
    /// <summary>
    /// Maps a quotation variation to the up (positive), down (negative) or flat (zero) colour of
    /// the resources.
    /// </summary>
    public class QuotationVariationColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var variation = value == null ? 0d : System.Convert.ToDouble(value, culture);
            var key = variation > 0 ? "QuotationUpColor" : variation < 0 ? "QuotationDownColor" : "QuotationFlatColor";
            return (Color)Application.Current.Resources[key];
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotImplementedException();
    }
}
