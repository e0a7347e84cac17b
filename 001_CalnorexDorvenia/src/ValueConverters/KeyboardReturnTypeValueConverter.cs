/*
 * Chooses the keyboard return key for an entry from a bound flag: true shows Done, while false,
 * null or any other value shows Next.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace Calnorex.Dorvenia.ValueConverters
{
    /// <summary>
    /// KeyboardReturnTypeValueConverter
    /// </summary>
    public class KeyboardReturnTypeValueConverter : IValueConverter
    {
        /// <inheritdoc />
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            switch (value)
            {
                case null: return ReturnType.Next;
                case bool b:
                    // Next is the result in every case except a boxed true, including the non-bool
                    // values handled below.
                    return b ? ReturnType.Done : ReturnType.Next;
            }

            return ReturnType.Next;
        }

        /// <inheritdoc />
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotImplementedException();
    }
}
