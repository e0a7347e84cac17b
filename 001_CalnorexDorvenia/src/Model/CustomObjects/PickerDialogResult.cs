/*
 * Pairs the picker's list items with a separate sequence of new items, both stored as the
 * constructor receives them.
 */
using System.Collections.Generic;

namespace Calnorex.Dorvenia.Model.CustomObjects
{
    /// <summary>
    /// Résultat du picker
    /// </summary>
    public class PickerDialogResult
    {
        public PickerDialogResult(IEnumerable<PickerListItem> pickerItems, IEnumerable<object> pickerNewItems)
        {
            PickerItems = pickerItems;
            PickerNewItems = pickerNewItems;
        }

        /// <summary>
        /// Éléments
        /// </summary>
        public IEnumerable<PickerListItem> PickerItems { get; set; }

        /// <summary>
        /// Typed as object, so consumers must cast each entry to whatever the caller supplied.
        /// </summary>
        public IEnumerable<object> PickerNewItems { get; set; }
    }
}
