/*
 * Builds the list of selectable item wrappers for one form element, choosing the source by the
 * element's type. Plot references wrap every active plot and pre-select those named in the default
 * value. Product details wrap each supplied element item and fill in product, dose and date from a
 * JSON default value. Any other type leaves the list empty. Each wrapper then gets the child
 * associations that match its parent element and property.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Resources;
using System.Threading.Tasks;
using Calnorex.Dorvenia.Commons;
using Calnorex.Dorvenia.Commons.Constants;
using Calnorex.Dorvenia.Commons.Enums;
using Calnorex.Dorvenia.Extensions;
using Calnorex.Dorvenia.Model;
using Calnorex.Dorvenia.Model.DTOs.Api;
using Calnorex.Dorvenia.Model.DTOs.Dev;
using Calnorex.Dorvenia.Model.DTOs.Up;
using Calnorex.Dorvenia.Model.EntityWrappers;
using Calnorex.Dorvenia.Model.Entities;
using Calnorex.Dorvenia.Model.Serializable;
using Calnorex.Dorvenia.PersistenceService;
using Calnorex.Dorvenia.Services.Interfaces;
using Calnorex.Dorvenia.Services.Logging;
using Newtonsoft.Json;
using Xamarin.Forms;
using ZXing.Net.Mobile.Forms;

namespace Calnorex.Dorvenia.Services
{
    public partial class DatabaseService : IDatabaseService
    {
        /*******************************************/
        /*******  METHODS   ****** METHODS  ********/
        /*******************************************/


        #region Form Wrapper

        public virtual async Task<ObservableCollection<FormViewItemWrapper>> GetFormViewItemsWrapperAsync(CeretraceFormElementEntity element, IEnumerable<CeretraceFormElementItemEntity> elementsItems)
        {
            var list = new ObservableCollection<FormViewItemWrapper>();

            // A null TypeName gives null and matches no case. The name is lower-cased first, so
            // only lower-case constants can match.
            switch (element.TypeName?.ToLower())
            {
                case PropertyTypeConstants.ReferenceAgriParcelle:

                    var items = await this.GetAllActiveReferenceAgriParcelleAsync();

                    // A plot is pre-selected when its CalnorexId appears in the comma-separated
                    // DefaultValue; a null DefaultValue selects nothing.
                    list.AddRange(
                        items.Select(item => new FormViewItemWrapper(element, item, element.DefaultValue?.Split(',')?.Contains(item.CalnorexId.ToString()) ?? false))
                    );
                    break;

                case PropertyTypeConstants.ProductDetail:
                    // Products are loaded once here, so each item's name lookup searches this
                    // in-memory list instead of querying again.
                    var products = await this.GetAllActiveReferenceProductAsync();
                    list.AddRange(
                        elementsItems.Select(item =>
                        {
                            var wrapper = new FormViewItemWrapper(element, item);
                            // DefaultValue must be a JSON array of item DTOs. A null value becomes
                            // an empty sequence, so no item gets defaults.
                            var defaultValues = (element.DefaultValue == null ? null : JsonConvert.DeserializeObject<IEnumerable<BLPropertyItemUpDto>>(element.DefaultValue)) ?? Enumerable.Empty<BLPropertyItemUpDto>();
                            // Items are matched by FormElementItemId. If several DTOs share an id,
                            // the first one wins.
                            var defaultVal = defaultValues.FirstOrDefault(x => x.FormElementItemId == item.CalnorexId);
                            if (defaultVal != null)
                            {
                                // Each DTO's Value is itself a JSON object of strings. Keys are
                                // compared after lower-casing, so "IdProduit" matches "idproduit".
                                // A missing key makes First throw, and badly formatted numbers or
                                // dates make Parse throw.
                                var val = JsonConvert.DeserializeObject<Dictionary<string,string>>(defaultVal.Value);
                                wrapper.ProductId = long.Parse(val.First(x=>x.Key.ToLower() == "idproduit").Value);
                                wrapper.Dose = val.First(x=>x.Key.ToLower() == "dose").Value;
                                wrapper.Date = DateTime.Parse(val.First(x=>x.Key.ToLower() == "date").Value);
                                
                                // Product stays null when no active product has this id.
                                wrapper.Product = products.FirstOrDefault(x => x.CalnorexId == wrapper.ProductId)?.Name;
                            }

                            return wrapper;
                        })
                    );
                    break;
            }

            var associations = await this.GetAllCeretraceChildAssociationsAsync().ConfigureAwait(false);

            foreach (var formElementEntity in list)
            {
                //Associations
                var forElementAssociations = associations.Where(x => x.CeretraceParentFormElementCalnorexId == formElementEntity.FormElement.CalnorexId && x.ChildReferenceType == formElementEntity.Property.Id).ToList();
                // Associations are loaded one wrapper at a time, each awaited before the next
                // starts.
                await LoadAssociationForWrapper(formElementEntity, forElementAssociations);
            }

            return list;
        }

        #endregion
    }
}
