/*
 * Maps a bool to LineBreakMode: true gives TailTruncation, false gives WordWrap.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace Calnorex.Dorvenia.ValueConverters
{
    public class TitleViewLineBreakValueConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The value is cast straight to bool, so null or non-bool input throws rather than
            // falling back.
            return (bool)value ? LineBreakMode.TailTruncation : LineBreakMode.WordWrap;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
