/*
 * Maps a one-letter direction code to a color resource: "A", "V" and "E" each read their own
 * OpeTermeDirectionColor key from the application resources.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace Calnorex.Dorvenia.ValueConverters
{
    public class OperationDirectionColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var aColor = (Color)Application.Current.Resources["OpeTermeDirectionColorA"];
            var vColor = (Color)Application.Current.Resources["OpeTermeDirectionColorV"];
            var eColor = (Color)Application.Current.Resources["OpeTermeDirectionColorE"];

            switch (value)
            {
                // Null is treated like "A".
                case null: return aColor;
                case string b:
                    switch (b)
                    {
                        case "A": return aColor;
                        case "V": return vColor;
                        case "E": return eColor;
                    }
                    // Matching is exact and case-sensitive, so "a", "A " or any other string
                    // breaks out here and gets the V color, as do non-string values.
                    break;

            }

            return vColor;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotImplementedException();
    }
}
