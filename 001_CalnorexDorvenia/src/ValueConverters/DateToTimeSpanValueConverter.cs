using System;
using System.Globalization;
using Xamarin.Forms;

namespace Calnorex.Dorvenia.ValueConverters
{
    /// <summary>
    /// Gives the time of day of a date (for a TimePicker) and puts a time back on today's date.
    /// </summary>
    public class DateToTimeSpanValueConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is DateTime date ? date.TimeOfDay : TimeSpan.Zero;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is TimeSpan time ? DateTime.Today.Add(time) : DateTime.Today;
        }
    }
}
