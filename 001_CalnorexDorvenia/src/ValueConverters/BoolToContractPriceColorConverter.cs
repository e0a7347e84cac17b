using System;
using System.Globalization;
using Xamarin.Forms;

namespace Calnorex.Dorvenia.ValueConverters
{
    /// <summary>
    /// Maps a contract's IsPriceRed flag to the red or the normal contract price colour.
    /// </summary>
    public class BoolToContractPriceColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return (Color)Application.Current.Resources[value is true ? "ContractRedColor" : "ContractNotRedColor"];
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotImplementedException();
    }
}
