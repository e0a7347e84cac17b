/*
 * Maps a three-letter code to a string from the application resources, reusing the ble, colza and
 * mais keys that CultureIdToImageConverter also reads.
 */
using System;
using Xamarin.Forms;

namespace Calnorex.Dorvenia.ValueConverters
{
    public class QuotationCodeMarcheToImageConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string code;
            // Null and non-string input give an empty string here, not null as in
            // CultureIdToImageConverter.
            if (value is null || value as string == null)
                return string.Empty;

            code = (string)value;
            switch (code)
            {
                case "EBM": return (string)Application.Current.Resources["ble"];
                case "ECO": return (string)Application.Current.Resources["colza"];
                case "EMA": return (string)Application.Current.Resources["mais"];
                // Unknown codes, including lowercase forms such as "ebm", yield the literal
                // "Defaut".
                default: return "Defaut";
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
