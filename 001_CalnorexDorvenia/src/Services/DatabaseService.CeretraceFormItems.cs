/*
 * Builds the list of selectable option wrappers for a form element and stores notifications taken
 * from a key/value payload. GetFormPageViewItems picks one source for the options: the element's
 * own items if any exist, otherwise the user's non-agricultural references, agricultural
 * references, or the plots of the current harvest year, with later matching sources replacing
 * earlier ones. It then narrows the list using child-association records and may add one trailing
 * entry for culture references. SetNotifications splits a comma-separated list into notification
 * entities and saves them in one repository call.
 */
using Calnorex.Dorvenia.Commons.Enums;
using Calnorex.Dorvenia.Helpers;
using Calnorex.Dorvenia.Helpers.Interfaces;
using Calnorex.Dorvenia.Model.Entities;
using Calnorex.Dorvenia.Model.EntityWrappers;
using Calnorex.Dorvenia.Services.Interfaces;
using PageUpX.DataAccess;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using CultureInfo = System.Globalization.CultureInfo;
using Plugin.Fingerprint;
using Plugin.Fingerprint.Abstractions;
using Calnorex.Dorvenia.Repositories.Interfaces;

namespace Calnorex.Dorvenia.Services
{
    public partial class DatabaseService : IDatabaseService
    {
        public async Task<ObservableCollection<FormViewItemWrapper>> GetFormPageViewItems(CeretraceFormElementEntity element,
            IEnumerable<CeretraceFormElementItemEntity> elementsItems)
        {
            // Stays empty when the element has no items and no ReferenceType, so callers get an
            // empty collection rather than null.
            ObservableCollection<FormViewItemWrapper> items = new ObservableCollection<FormViewItemWrapper>();

            bool hasCulture = false;

            if (elementsItems != null
                && elementsItems.Any())
            {
                // For this field with a default value, every option carries the product whose
                // CalnorexId equals DefaultValue. If no product matches, or the product list is
                // null, the list is empty.
                if (element.CalnorexId == "DESINSECTISATION"
                    && !string.IsNullOrEmpty(element.DefaultValue))
                {
                    var products = await _referenceProductRepository.GetItemsAsync();

                    var product = products?.FirstOrDefault(p => p.CalnorexId.ToString() == element.DefaultValue);

                    items = new ObservableCollection<FormViewItemWrapper>(elementsItems.OrderBy(item => item.Position)
                                                                .Where(item => product != null)
                                                                .Select(item => new FormViewItemWrapper(element, item) { Product = product.Name, ProductId = product.CalnorexId }));
                }
                else
                {
                    // Every option is kept, in Position order.
                    items = new ObservableCollection<FormViewItemWrapper>(elementsItems.OrderBy(item => item.Position)
                                                                .Select(item => new FormViewItemWrapper(element, item)));
                }
            }
            else if (!string.IsNullOrEmpty(element.ReferenceType))
            {
                // Reference non agricole
                string value = EnumHelper.GetEnumValueFromAttribute(typeof(ReferenceType), element.ReferenceType);
                if (Enum.TryParse(value, out ReferenceType referenceEnumValue))
                {
                    // Only references owned by the current user id in preferences are returned.
                    var references = await _referenceRepository.GetItemsAsync(reference => reference.Type == referenceEnumValue && reference.UserId == _preferencesHelper.UserId).ConfigureAwait(false);

                    items = new ObservableCollection<FormViewItemWrapper>(references.OrderBy(item => item.Position)
                                                                                    .Select(item => new FormViewItemWrapper(element, item, referenceEnumValue)));

                    if (referenceEnumValue == ReferenceType.Culture)
                        hasCulture = true;
                }

                // Reference agricole
                value = EnumHelper.GetEnumValueFromAttribute(typeof(AgriReferenceType), element.ReferenceType);
                // If ReferenceType also maps to an agricultural type, this result replaces the
                // non-agricultural list built above.
                if (Enum.TryParse(value, out AgriReferenceType referenceAgriEnumValue))
                {
                    var referencesAgri = await _referenceAgriRepository.GetItemsAsync(reference => reference.Type == referenceAgriEnumValue && !string.IsNullOrEmpty(reference.Name)).ConfigureAwait(false);

                    items = new ObservableCollection<FormViewItemWrapper>(referencesAgri.OrderBy(item => item.Position)
                                                                                        .Select(item => new FormViewItemWrapper(element, item)));
                }
                // The lowercase comparison makes "Parcelle" or "PARCELLE" match too, and this list
                // replaces any list built above.
                if (element.ReferenceType.ToLower() == "parcelle")
                {
                    var harvestYear = this._preferencesHelper.CeretraceHarvestYear;
                    var referencesAgriParcelle = await _referenceAgriParcelleRepository.GetItemsAsync(x => x.HarvestYear == harvestYear);
                    items = new ObservableCollection<FormViewItemWrapper>(referencesAgriParcelle.OrderBy(item => item.Position)
                                                                                        .Select(item => new FormViewItemWrapper(element, item, element.DefaultValue == item.CalnorexId.ToString())));
                }
            }

            // Finds associations that name this element as the child element; their
            // ChildFormElementItemId values are matched against the wrappers' Id.
            var childAssociations = await _ceretraceFormChildAssociationRepository
                .GetItemsAsync(x => x.ChildFormElementId == element.CalnorexId).ConfigureAwait(false);

            if (childAssociations?.Any() == true)
            {
                // The join keeps only items that have a matching association, so unmatched items
                // are dropped. An item yields once per matching association, and the last one
                // enumerated sets its flags.
                var findedItems = items.Join(childAssociations, item => item.Id,
                association => association.ChildFormElementItemId,
                (item, association) =>
                {
                    item.IsSecondary = association.IsSecondary;
                    // Secondary items start hidden; primary ones start visible.
                    item.IsVisible = !association.IsSecondary;
                    return item;
                });
                // If no item matches any association, the unfiltered list is kept, not replaced by
                // an empty one.
                if (findedItems?.Any() == true)
                    items = new ObservableCollection<FormViewItemWrapper>(findedItems.Distinct());
            }

            // Added after the association filter, so this extra entry is never removed by it.
            if (hasCulture)
                items.Add(new FormViewItemWrapper(element));

            return items;
        }

        public async Task SetNotifications(Dictionary<string, string> data)
        {
            try
            {
                // A missing "maj" key throws and ends in the catch. Any non-null value passes the
                // split check, because Split always returns at least one entry.
                if (data?.Any() == true
                    && data["maj"]?.Split(',')?.Any() == true)
                {
                    int? harvestYear = null;
                    int tempYear = 0;
                    // A missing "recolte" key also throws. A value that is not an integer leaves
                    // harvestYear null.
                    if (!string.IsNullOrEmpty(data["recolte"]) && int.TryParse(data["recolte"], out tempYear))
                        harvestYear = tempYear;

                    long userId = 0;
                    int tempUserId = 0;
                    // The id is parsed as an int and widened to long, so a value outside the int
                    // range leaves userId at 0.
                    if (!string.IsNullOrEmpty(data["idUtilisateur"]) && int.TryParse(data["idUtilisateur"], out tempUserId))
                        userId = tempUserId;

                    // One entity per comma-separated entry, each stamped with local time. For
                    // example, "a,b" gives two entities that share the same user and year.
                    var notifs = data["maj"].Split(',').Select(x => new NotificationEntity(userId, x, harvestYear, DateTime.Now));

                    await _notificationRepository.InsertOrReplaceItemsAsync(notifs);
                }
            }
            catch(Exception ex)
            {
                // Errors are only logged and not rethrown, so the caller cannot tell whether
                // anything was saved.
                _puxLogger.Error(ex: ex);
            }
            
        }
    }
}
