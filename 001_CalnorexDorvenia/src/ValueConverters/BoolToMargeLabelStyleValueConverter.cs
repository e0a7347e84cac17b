/*
 * Picks one of two label styles from the application resources based on a bound flag; ConvertBack
 * is not supported.
 */
using System;
using System.Globalization;
using Prism;
using Xamarin.Forms;

namespace Calnorex.Dorvenia.ValueConverters
{
    /// <summary>
    /// BoolToMargeLabelStyleValueConverter
    /// </summary>
    public class BoolToMargeLabelStyleValueConverter : IValueConverter
    {
        /// <inheritdoc />
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Only a boxed true selects ChildMargeLabelStyle; false, null or any non-bool value
            // gets ParentMargeLabelStyle.
            return value is bool isChild && isChild ? Application.Current.Resources["ChildMargeLabelStyle"] : Application.Current.Resources["ParentMargeLabelStyle"];
        }

        /// <inheritdoc />
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotImplementedException();
    }
}
