/*
 * One-way converter that rewrites a value whose text reads like "yyyy-MM-dd HH:mm:ss" as
 * "dd/MM/yyyy" for display.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace Calnorex.Dorvenia.ValueConverters
{
    public class StringDateConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                if (value == null )
                    return "";

                if ( string.IsNullOrEmpty(value.ToString()) )
                    return "";

                // Only text with at least one space is accepted, so a bare "yyyy-MM-dd" yields an
                // empty string; the part before the first space is split on '-' and its first
                // three pieces are reversed.
                var arr = value.ToString().Split(' ');
                if ( arr.Length > 1 )
                {
                    var splitedDate = arr[0].Split('-');

                    if ( splitedDate.Length < 3 )
                        return "";

                    return splitedDate[2] + "/" + splitedDate[1] + "/" + splitedDate[0];
                }
                     
                return "";
            }
            catch (Exception e)
            {
                // Any exception during conversion also ends in an empty string.
                return "";
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
