using Calnorex.Dorvenia.Model.DTOs.Down;
using Calnorex.Dorvenia.Model.Entities;
using Calnorex.Dorvenia.Model.Entities.Interfaces;
using Calnorex.Dorvenia.Model.EntityWrappers;
using Calnorex.Dorvenia.Repositories.Interfaces;
using Calnorex.Dorvenia.Services.Interfaces;
using PageUpX.Core.Log;
using ReactiveUI;
using System;
using System.Linq;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Shapes;
using Xamarin.Forms.Xaml;
#nullable enable
namespace Calnorex.Dorvenia.Services
{
    public partial class DatabaseService : IDatabaseService
    {
        /// <summary>
        /// Saves one step's form definition as three linked tables: properties, their items, then
        /// each item's child links. Returns true only if every write that ran succeeded; an absent
        /// or empty Properties list writes nothing and counts as success.
        /// </summary>
        private async Task<bool> SetCeretraceProperties(CeretraceDownDto dto, int stepNumber, long ceretraceCalnorexId, int harvestYear)
        {
            var isElementsInserted = true;
            var isItemsInserted = true;
            var isAssociationsInserted = true;
            if (dto.Properties?.Any() == true)
            {
                // Lazy query: each enumeration (insert, log count, Any, Where) builds new
                // entities, so items further down are created from fresh element instances, not
                // the ones passed to the insert.
                var formElements = dto.Properties.Select(x => new CeretraceFormElementEntity(ceretraceCalnorexId, stepNumber, x, x.Items));
                isElementsInserted = await _ceretraceFormElementRepository.InsertOrReplaceItemsAsync(formElements);
                _puxLogger.Info(isElementsInserted ? $"Cérétrace {ceretraceCalnorexId} (propriétés) insérées : {formElements?.Count()}" : $"Cérétrace {ceretraceCalnorexId} (propriétés) non insérée");

                // Items are written only when at least one property has some; properties without
                // items are skipped by the Where below.
                if (formElements.Any(x => x.Items?.Any() == true))
                {
                    // Each item keeps its parent's Id and CalnorexId so it can later be joined back
                    // by ParentId.
                    var formElementItems = formElements.Where(x => x.Items?.Any() == true).SelectMany(x => x.Items.Select(item => new CeretraceFormElementItemEntity(x.Id, x.CalnorexId, item, item.ChildAssociations)));
                    isItemsInserted = await _ceretraceFormElementItemRepository.InsertOrReplaceItemsAsync(formElementItems);
                    _puxLogger.Info(isItemsInserted ? $"Cérétrace {ceretraceCalnorexId} (items de propriétés) insérés : {formElementItems?.Distinct()?.Count()}" : $"Cérétrace {ceretraceCalnorexId} (items de propriétés) non inséré");

                    // Child links hang off items, so this level runs only inside the item branch.
                    if (formElementItems.Any(x => x.ChildAssociations?.Any() == true))
                    {
                        var childAssociations = formElementItems.Where(x => x.ChildAssociations?.Any() == true).SelectMany(item => item.ChildAssociations.Select(childAssociation => new CeretraceFormChildAssociationEntity(item.ParentCalnorexId, item.CalnorexId, childAssociation))); isAssociationsInserted = await _ceretraceFormChildAssociationRepository.InsertOrReplaceItemsAsync(childAssociations);
                        _puxLogger.Info(isAssociationsInserted ? $"Cérétrace {ceretraceCalnorexId} (associations) insérées : {childAssociations?.Distinct()?.Count()}" : $"Cérétrace {ceretraceCalnorexId} (associations) non insérée");
                    }
                }
            }
            // A failure at any level makes the whole step report false, even if other levels were
            // saved.
            return isElementsInserted && isItemsInserted && isAssociationsInserted;
        }

        /// <summary>
        /// Returns null when no form or no step-1 properties exist, or when any step throws; the
        /// error is only logged.
        /// </summary>
        public async Task<CeretraceWrapper?> GetCeretraceWrapper(long? calnorexId = null)
        {
            try
            {
                // Permet de récupérer le cérétrace selon son id ou le dernier cérétrace récupéré, par défaut
                var lastCeretrace = calnorexId != null ? await _ceretraceRepository.GetItemAsync(x => x.CalnorexId == calnorexId) : await _ceretraceRepository.GetLastCeretrace();
                // L'id de soumission Calnorex du cérétrace 
                var ceretraceCalnorexId = lastCeretrace?.CalnorexId ?? 0;
                // Les éléments de l'étape 1 (étape recolte)
                var elementEntities = await _ceretraceFormElementRepository.GetCeretraceElements(1, ceretraceCalnorexId).ConfigureAwait(false);
                // Les items de l'étape 1 (étape recolte)
                var elementItemEntities = await _ceretraceFormElementItemRepository.GetItemsAsync().ConfigureAwait(false);
                // Les groupements childs => permet de définir une hierarchie entre les items
                // Associer à un item parent représente un item child qui dépend de son parent
                var childAssociations = await _ceretraceFormChildAssociationRepository.GetItemsAsync().ConfigureAwait(false);
                // With no stored form, ceretraceCalnorexId falls back to 0, so this lookup normally
                // finds nothing and the method returns null before lastCeretrace is dereferenced
                // below.
                if (elementEntities?.Any() == true)
                {
                    // On construit le cérétrace à afficher à l'utilisateur 
                    // Pour le gérer on utilise un wrapper qui merge les elements (label visible pour l'utilisateur) avec les items (valeur associée au label)
                    return new CeretraceWrapper(ceretraceCalnorexId, lastCeretrace?.CreatedAt ?? DateTime.Now, await Task.WhenAll(elementEntities.GroupJoin(elementItemEntities,
                        element => element.Id,
                        item => item.ParentId,
                        async (element, items) =>
                        {
                            // Liste des items
                            // Dans cette liste on trouve le label et sa valeur (string, bool, int etc..)
                            var formElementItems = await GetFormPageViewItems(element, items);
                            // Type de la propriété sur Calnorex
                            var propertyShortName = await _referenceRepository.GetFormPropertyShortName(element.TypeId);
                            // Each property's view and picker flags are resolved concurrently
                            // through Task.WhenAll; result order follows elementEntities, not
                            // completion order.
                            var item = new FormViewWrapper(element, element.ReferenceType)
                            {
                                // Retrouve la vue à utiliser à partir du type 
                                CustomView = await GetView(element.TypeId, formElementItems),
                                IsMultiSelectionPicker = IsMultipleSelectionPicker(propertyShortName),
                                IsSearchablePicker = IsSearchablePicker(propertyShortName),
                                IsSearchableByApi = IsSearchableByApiPicker(propertyShortName),
                                // Les items de chaque propriété
                                Items = formElementItems
                            };
                            return item;
                        })), lastCeretrace.IsDefferedAvailable, lastCeretrace.HarvestYear);
                }

                return null;
            }
            catch (Exception e)
            {
                // Swallowing here means callers cannot tell a missing form from a read error; both
                // give null.
                _puxLogger.Error(null, e);
                return null;
            }
        }
    }
}
