/*
 * Turns a downloaded Ceretrace user form into a list of FormViewWrapper objects, and turns edited
 * elements back into strings to save. Each form element's TypeId is resolved to a property short
 * name through the reference repository. That short name picks the Xamarin.Forms view and sets the
 * picker flags. Selected items are copied onto picker and parcel views.
 * GetCeretraceElementDefaultValueToSave reads a wrapper back by matching on the concrete
 * CustomView type that GetView assigned, so the two must agree on view classes.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Calnorex.Dorvenia.Model.DTOs.Down;
using Calnorex.Dorvenia.Model.DTOs.Up;
using Calnorex.Dorvenia.Model.Entities;
using Calnorex.Dorvenia.Model.EntityWrappers;
using Calnorex.Dorvenia.Repositories.Interfaces;
using Calnorex.Dorvenia.Services.Interfaces;
using Calnorex.Dorvenia.Views.CustomViews.FormViews;
using Calnorex.Dorvenia.Views.CustomViews.Labels;
using Newtonsoft.Json;
using PageUpX.Core.Log;
using Xamarin.Forms;

namespace Calnorex.Dorvenia.Services
{
    public partial class DatabaseService : IDatabaseService
    {
        /// <summary>
        /// Picks the saved representation from the runtime type of CustomView, so a wrapper whose
        /// view is null or of another type falls to the default branch.
        /// </summary>
        private string GetCeretraceElementDefaultValueToSave(FormViewWrapper element)
        {
            switch (element.CustomView)
            {
                case DateTimePickerView _:
                    // Formats with a fixed pattern, for example 2024-03-05 14:07:00, independent
                    // of the device culture.
                    return element.Date.Value.ToString("yyyy-MM-dd HH:mm:ss");
                case TitleAndTextLabelView _:
                    return element.DefaultValue;
                case DesinsectisationView _:
                    // Only when EntryValue is "oui" are items kept, and only those with both Dose
                    // and Product set. Each kept item becomes a BLPropertyItemUpDto whose Value is
                    // itself a JSON string of ProductId, Dose and Date, so the outer JSON contains
                    // nested JSON text.
                    if (element.EntryValue == "oui") return JsonConvert.SerializeObject(element.Items.Where(item => !string.IsNullOrEmpty(item.Dose) && !string.IsNullOrEmpty(item.Product)).Select(item => new BLPropertyItemUpDto{FormElementItemId = item.Id, Value = JsonConvert.SerializeObject(new { item.ProductId, item.Dose, Date = item.Date.Value })}));
                    return string.Empty;
                case ParcelleView _:
                    // Selected ids are joined without spaces, so ids 3 and 7 give "3,7". With no
                    // selection the element's DefaultValue is kept.
                    return element.SelectedItems?.Any() == true ? string.Join(",", element.SelectedItems.Select(item => item.Id?.ToString())) : element.DefaultValue;
                default:
                    // Falls back in order: first selected item's id, then EntryValue, then
                    // DefaultValue. The result is null only if all three are null.
                    return element.SelectedItems?.FirstOrDefault()?.Id?.ToString() ?? element.EntryValue ?? element.DefaultValue;
            }
        }

        public async Task<IEnumerable<CeretraceFormChildAssociationEntity>> GetChildAssociations()
        {
            // No predicate is passed here, unlike GetChildAssociationForElement, which filters on
            // ParentFormElementId.
            return await _ceretraceFormChildAssociationRepository.GetItemsAsync(null);
        }

        public async Task<IEnumerable<CeretraceFormChildAssociationEntity>> GetChildAssociationForElement(string elementId)
        {
            return await _ceretraceFormChildAssociationRepository.GetItemsAsync(x => x.ParentFormElementId == elementId);
        }

        public async Task<IEnumerable<FormViewWrapper>> GetCeretraceUserWrapper(CeretraceUserDownDto downDto)
        {
            try
            {
                var elements = new List<FormViewWrapper>();
                if (downDto.FormElements?.Any() == true)
                {
                    // Elements are processed in ascending Position order, which fixes the order of
                    // the returned list.
                    foreach (var element in downDto.FormElements.OrderBy(x => x.Position))
                    {
                        var formElementItems = element.Items?.Any() == true ? new ObservableCollection<FormViewItemWrapper>(element.Items.Select(x => {
                            // Each item wrapper is tied to its parent element's CalnorexId.
                            var item = new FormViewItemWrapper(element.CalnorexId, x);
                            return item;
                        })) : new ObservableCollection<FormViewItemWrapper>();
                        // This short name only drives the three picker flags. GetView resolves the
                        // same TypeId again on its own.
                        var propertyShortName = await _referenceRepository.GetFormPropertyShortName(element.TypeId);
                        
                        elements.Add(new FormViewWrapper(element)
                        {
                            CustomView = await GetView(element.TypeId, formElementItems, true),
                            IsMultiSelectionPicker = IsMultipleSelectionPicker(propertyShortName),
                            IsSearchablePicker = IsSearchablePicker(propertyShortName),
                            IsSearchableByApi = IsSearchableByApiPicker(propertyShortName),
                            Items = formElementItems,
                            IsLastItem = (object)downDto.FormElements.Last() == (object)element
                        });
                    }
                }

                return elements;
            }
            catch (Exception e)
            {
                // Any failure, including one in a repository lookup, is logged and yields null
                // rather than a partial list. Callers must handle null as well as an empty list.
                _puxLogger.Error(null, e);
                return null;
            }
        }

        /// <summary>
        /// Maps short names straight to new views. It has no cases for the API or LDESINSECTISATION
        /// codes and does not preselect items.
        /// </summary>
        private View GetView(string typeShortName)
        {
            switch (typeShortName)
            {
                case "LPARCELLE":
                    return new ParcelleView();
                case "LDS":
                    return new PickerView();
                case "LDM":
                    return new PickerView();
                case "SL":
                    return new EntryFreeView();
                case "SN":
                    return new EntryNumericView();
                case "A":
                    return new TitleAndTextLabelView();
                case "D":
                    return new DatePickerView();
                case "DT":
                    return new DateTimePickerView();
                case "LDSR":
                    return new PickerView();
                case "LDMR":
                    return new PickerView();
                case "LTG":
                    return new ToogleListView();
                default:
                    return null;
            }
        }
        
        /// <summary>
        /// Resolves the short name from the type id, then builds the view. isUserCeretraceForm only
        /// changes the result for "SL".
        /// </summary>
        private async Task<View> GetView(long id, IEnumerable<FormViewItemWrapper> items, bool isUserCeretraceForm = false)
        {
            var typeShortName = await _referenceRepository.GetFormPropertyShortName(id);
            switch (typeShortName)
            {
                case "LDS":
                case "LDM":
                case "LDSR":
                case "LDMR":
                case "LDSRAPI":
                case "LDMRAPI":
                    var picker = new PickerView();
                    // SelectedItems is assigned only when at least one item is selected, so
                    // otherwise the view keeps whatever its constructor set.
                    if (items?.Any(item => item.IsSelected) == true)
                    {
                        picker.SelectedItems = new ObservableCollection<FormViewItemWrapper>(items?.Where(item => item.IsSelected));
                    }

                    return picker;
                case "SL":
                    if (isUserCeretraceForm) return new EntryFreeUserCeretraceView();
                    return new EntryFreeView();
                case "SN":
                    return new EntryNumericView();
                case "A":
                    return new TitleAndTextLabelView();
                case "D":
                    return new DatePickerView();
                case "DT":
                    return new DateTimePickerView();
                case "LTG":
                    return new ToogleListView();
                case "LDESINSECTISATION":
                    return new DesinsectisationView();
                // Parcel views preselect items the same way as pickers.
                // GetCeretraceElementDefaultValueToSave later joins these into a comma list.
                case "LPARCELLE":
                case "LPARCELLEAPI":
                    var view = new ParcelleView();
                    if (items?.Any(item =>
                        item.IsSelected) ==
                        true)
                    {
                        view.SelectedItems = new ObservableCollection<FormViewItemWrapper>(items?.Where(item =>
                            item.IsSelected));
                    }
                    return view;
                default:
                    return null;
            }
        }

        private bool IsMultipleSelectionPicker(string typeShortName)
        {
            // Multi-selection covers the M variants and both parcel codes, so "LDMRAPI" is true
            // and "LDS" is false.
            return typeShortName == "LDM" || typeShortName == "LDMR" || typeShortName == "LPARCELLE" || typeShortName == "LDMRAPI" || typeShortName == "LPARCELLEAPI";
        }
        
        private bool IsSearchablePicker(string typeShortName)
        {
            // Each R, parcel or API code is searchable. For example, "LDSRAPI" is both searchable
            // and searchable by API.
            return typeShortName == "LDSR" || typeShortName == "LDMR" || typeShortName == "LPARCELLE" || typeShortName == "LDSRAPI" || typeShortName == "LDMRAPI" || typeShortName == "LPARCELLEAPI";
        }
        
        private bool IsSearchableByApiPicker(string typeShortName)
        {
            // Only the three API suffixed codes qualify, and each of them is also in the
            // searchable set.
            return typeShortName == "LDSRAPI" || typeShortName == "LDMRAPI" || typeShortName == "LPARCELLEAPI";
        }
    }
}
