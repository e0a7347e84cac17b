/*
 * Serialises form elements into strings of the form "id-value" joined by "/", so a stored set of
 * values can be compared with the current step-1 form state to detect changes.
 * IsSameCeretraceValues does that comparison: the entity side serialises every element, the
 * wrapper side only those with StepNumber 1, and equality also needs the same order.
 * IsDefaultValue decides whether a choice item counts as default. A matching parent/child
 * association wins first, then a numeric element default value, and otherwise the item's own flag.
 */
using Calnorex.Dorvenia.Model.Entities;
using Calnorex.Dorvenia.Model.EntityWrappers;
using Calnorex.Dorvenia.Views.CustomViews.Labels;

using System;
using System.Collections.Generic;
using System.Linq;

namespace Calnorex.Dorvenia.Helpers
{
    public static class CeretraceHelper
    {
        public static bool IsSameCeretraceValues(IEnumerable<CeretraceFormElementEntity> entities, IEnumerable<FormViewWrapper> wrappers)
        {
            return GetSerializeEntity(entities) == GetSerializeWrapper(wrappers);
        }

        /// <summary>
        /// source is expected to be a string built earlier by
        /// GetSerializeWrapper(CeretraceWrapper), since only the exact string is compared.
        /// </summary>
        public static bool IsSameCeretraceValues(string source, CeretraceWrapper current)
        {
            return source == GetSerializeWrapper(current);
        }

        public static string GetSerializeWrapper(CeretraceWrapper ceretrace)
        {
            // Text-label elements contribute their DefaultValue and the others their selected item
            // ids joined by ",". An element with no selection yields a null value, which
            // interpolates as empty. Example: element 5 with text "abc" and element 7 with items 2
            // and 3 give "5-abc/7-2,3", and element 9 with no selection adds "/9-".
            var result = string.Join("/", ceretrace.Elements.Where(x => x.StepNumber == 1).Select(x => $"{x.Id}-{(x.CustomView is TitleAndTextLabelView ? x.DefaultValue : (x.SelectedItems?.Any() != true ? null : string.Join(",", x.SelectedItems?.Select(y => y.Id))))}"));
            return result;
        }

        private static string GetSerializeWrapper(IEnumerable<FormViewWrapper> elements)
        {
            var result = string.Join("/", elements.Where(x => x.StepNumber == 1).Select(x => $"{x.Id}-{(x.CustomView is TitleAndTextLabelView ? x.DefaultValue : (x.SelectedItems?.Any() != true ? null : string.Join(",", x.SelectedItems?.Select(y => y.Id))))}"));
            return result;
        }

        private static string GetSerializeEntity(IEnumerable<CeretraceFormElementEntity> elements)
        {
            // No step filter here, so every entity element is included.
            var result = string.Join("/", elements.Select(element => $"{element.CalnorexId}-{element.DefaultValue}"));
            return result;
        }

        public static bool IsDefaultValue(string elementDefaultValue, long? itemCalnorexId, bool isItemDefaultValue, IEnumerable<CeretraceFormChildAssociationEntity> childAssociationsForElement = null, IEnumerable<long> parentFormElementItemIds = null)
        {
            try
            {
                // The association lookup runs only when an item id, some associations and some
                // parent item ids are all present.
                if (itemCalnorexId.HasValue && childAssociationsForElement != null && childAssociationsForElement.Any() && parentFormElementItemIds?.Any() == true)
                {
                    // Takes the first association for this child item whose parent is among the
                    // given parent items.
                    var result = childAssociationsForElement?.FirstOrDefault(x => x.ChildFormElementItemId == itemCalnorexId.Value && parentFormElementItemIds?.Contains(x.ParentFormElementItemId) == true);
                    if (result != null)
                    {
                        return result.IsDefaultValue;
                    }
                }

                // A numeric element default decides on its own. For example "12" with item id 12
                // gives true, and a null item id gives false.
                if (!string.IsNullOrEmpty(elementDefaultValue) && long.TryParse(elementDefaultValue, out var defaultValueCalnorexId))
                {
                    return defaultValueCalnorexId == itemCalnorexId;
                }
            }
            catch (Exception)
            {
                // Any exception during the checks makes the item non-default.
                return false;
            }
            // Reached when no association matched and the element default is empty or not a
            // number.
            return isItemDefaultValue;
        }
    }
}
