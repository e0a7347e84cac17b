/*
 * Produces a reordered, de-duplicated copy of a FormViewItemWrapper collection for display,
 * leaving the bound collection itself untouched.
 */
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using Calnorex.Dorvenia.Model.EntityWrappers;
using Xamarin.Forms;

namespace Calnorex.Dorvenia.ValueConverters
{
    public class ToogleSeeMoreVisibilityValueConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null )
                return null;

            if (value is ObservableCollection<FormViewItemWrapper> items)
            {
                // Sorting selected items first makes DistinctBy keep a selected entry over
                // unselected ones sharing its Title; the result then puts see-more buttons last,
                // visible items before hidden ones, then orders by Position.
                return new ObservableCollection<FormViewItemWrapper>(items
                    .OrderBy(x => !x.IsSelected)
                    .DistinctBy(x => x.Title)
                    .OrderBy(x => x.IsSeeMoreButton)
                    .ThenBy(x => !x.IsVisible)
                    .ThenBy(x => x.Position));
            }

            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
