/*
 * Picks a FlexBasis width fraction for items laid out from a collection of FormViewItemWrapper,
 * based on how many there are.
 */
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using Calnorex.Dorvenia.Model.EntityWrappers;
using Xamarin.Forms;

namespace Calnorex.Dorvenia.ValueConverters
{
    public class ToogleColumnValueConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null )
                return null;

            if (value is ObservableCollection<FormViewItemWrapper> items)
            {
                // Any IsCulture item forces halves regardless of count, so a single culture item
                // still gets 0.5 rather than 1.
                if (items.Any(x => x.IsCulture))
                {
                    return new FlexBasis(.5f, true);
                }

                if (items.Count() == 1)
                {
                    return new FlexBasis(1f, true);
                }

                // Even counts, including an empty collection, give two per row, so 4 items get 0.5
                // each.
                if (items.Count() % 2 == 0)
                {
                    return new FlexBasis(.5f, true);
                }

                // Every other count, odd and above one (3, 5, 7…), gets a third of the width.
                return new FlexBasis(.33f, true);
            }

            // Values of any other type pass through unchanged.
            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
