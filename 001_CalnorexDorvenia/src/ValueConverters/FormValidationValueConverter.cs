/*
 * Returns true when the bound value is a sequence of FormViewWrapper items and false otherwise;
 * the items themselves are not inspected.
 */
using Calnorex.Dorvenia.Model.EntityWrappers;
using Calnorex.Dorvenia.Model.Entities;
using System;
using System.Collections.Generic;
using System.Globalization;
using Xamarin.Forms;

namespace Calnorex.Dorvenia.ValueConverters
{
    /// <summary>
    /// FormValidationValueConverter
    /// </summary>
    public class FormValidationValueConverter : IValueConverter
    {
        /// <inheritdoc />
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var columns = value as IEnumerable<FormViewWrapper>;

            if (columns != null)
            {
                // An empty sequence still yields true. Only null or a value of another type yields
                // false.
                return true;

            }

            return false;
        }

        /// <inheritdoc />
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotImplementedException();
    }
}
