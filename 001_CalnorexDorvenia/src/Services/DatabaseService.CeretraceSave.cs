using System;
using System.Linq;
using System.Threading.Tasks;
using Calnorex.Dorvenia.Model;
using Calnorex.Dorvenia.Model.DTOs.Down;
using Calnorex.Dorvenia.Model.Entities;
using Calnorex.Dorvenia.Repositories.Interfaces;
using Calnorex.Dorvenia.Services.Interfaces;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using PageUpX.Core.Log;

namespace Calnorex.Dorvenia.Services
{
    public partial class DatabaseService : IDatabaseService
    {
        /// <summary>
        /// Returns true only when every save step reported success; any exception is logged and
        /// turns into false. When no record matches the CalnorexId, nothing is written, all flags
        /// stay true and the old-copy cleanup is skipped.
        /// </summary>
        public async Task<bool> SaveCeretrace(Model.EntityWrappers.CeretraceWrapper ceretrace)
        {
            // The three flags are combined with &= so that a single failed write marks the whole
            // save as failed while the loop still goes on with the remaining elements and items.
            var transactionGlobalSuccess = true;
            var transactionItemsSuccess = true;
            var transactionElementsSuccess = true;
            
            // Holds the identifier the form data is written under: the new copy after duplication,
            // or the record's own CalnorexId when it was never synchronised. When set, it also
            // triggers the cleanup at the end.
            long? calnorexIdBeforeDuplication = null;

            try
            {
                var ceretraceFounded = await _ceretraceRepository.GetItemAsync(x => x.CalnorexId == ceretrace.CalnorexId);

                if (ceretraceFounded != null)
                {
                    ceretraceFounded.HarvestYear = ceretrace.HarvestYear;
                    
                    if (ceretraceFounded.SynchedDate != null)
                    {
                        /*
                        * La sauvegarde pour le synchro doit être différente
                        *  Donc on duplique le céré localement avec un nouvel Id
                        */
                        calnorexIdBeforeDuplication = await _ceretraceRepository.DuplicateItem(ceretrace);
                        
                        // If duplication returns no identifier, calnorexIdBeforeDuplication.Value
                        // in the loop below throws, and the catch returns false.
                        transactionGlobalSuccess &= calnorexIdBeforeDuplication.HasValue;
                        
                        _puxLogger.Info($"Sauvegarde du cérétrace {calnorexIdBeforeDuplication} (duplication du cérétrace {ceretraceFounded.CalnorexId}) ...");

                        foreach (var element in ceretrace.Elements)
                        {
                            var elementFounded =
                                await _ceretraceFormElementRepository.GetCeretraceElement(element.StepNumber, ceretrace.CalnorexId, element.Id.ToString());

                            
                            // Each element is rebuilt under the duplicated identifier from the
                            // stored element, so the synchronised record keeps its own values
                            // untouched.
                            var duplicatedElement =
                                new CeretraceFormElementEntity(calnorexIdBeforeDuplication.Value, element.StepNumber, elementFounded, element.Items);

                            transactionElementsSuccess &= await _ceretraceFormElementRepository.InsertOrReplaceItemAsync(duplicatedElement);

                            if (element.Items != null && element.Items.Any())
                            {
                                foreach (var item in element.Items)
                                {
                                    var itemOrigine = await _ceretraceFormElementItemRepository.GetItemAsync(x => x.ParentCalnorexId == item.ParentId && x.CalnorexId == item.Id.Value);

                                    if (itemOrigine != null)
                                    {
                                        // Items are inserted as new rows attached to the copied
                                        // element; the original item rows are only read, never
                                        // updated.
                                        var itemEnregistrement = new CeretraceFormElementItemEntity(duplicatedElement.Id, duplicatedElement.CalnorexId, itemOrigine, null);

                                        itemEnregistrement.IsDefaultValue = item.IsSelected;
                                        // IsSecondary is always the opposite of IsDefaultValue, so
                                        // an option is either selected or secondary.
                                        itemEnregistrement.IsSecondary = !item.IsSelected;

                                        transactionItemsSuccess &= await _ceretraceFormElementItemRepository.InsertOrReplaceItemAsync(itemEnregistrement);
                                    }
                                }
                            }

                            // The default value is set after the element has been inserted, so
                            // duplicatedElement.Id is already available to its items, and a second
                            // write stores the value.
                            duplicatedElement.DefaultValue = GetCeretraceElementDefaultValueToSave(element);
                            
                            transactionElementsSuccess &= await _ceretraceFormElementRepository.UpdateItemAsync(duplicatedElement);
                        }
                    }
                    else
                    {
                        _puxLogger.Info($"Sauvegarde du cérétrace {ceretrace.CalnorexId}...");

                        calnorexIdBeforeDuplication = ceretrace.CalnorexId;
                        
                        foreach (var element in ceretrace.Elements)
                        {
                            var elementFounded =
                                await _ceretraceFormElementRepository.GetCeretraceElement(
                                    element.StepNumber, ceretrace.CalnorexId, element.Id.ToString());
                            
                            if (element.Items != null && element.Items.Any())
                            {
                                foreach (var item in element.Items)
                                {
                                    var itemOrigine = await _ceretraceFormElementItemRepository.GetItemAsync(x => x.ParentCalnorexId == item.ParentId && x.CalnorexId == item.Id.Value);

                                    if (itemOrigine != null)
                                    {
                                        itemOrigine.IsDefaultValue = item.IsSelected;
                                        itemOrigine.IsSecondary = !item.IsSelected;

                                        transactionItemsSuccess &= await _ceretraceFormElementItemRepository.UpdateItemAsync(itemOrigine);
                                    }
                                }
                            }

                            // elementFounded must exist here; a missing element throws and the
                            // whole save returns false.
                            elementFounded.DefaultValue = GetCeretraceElementDefaultValueToSave(element);
                            
                            transactionElementsSuccess &= await _ceretraceFormElementRepository.UpdateItemAsync(elementFounded);
                        }
	                        
                        // SynchedDate is set only on this path; a later save of the same record
                        // therefore goes through duplication. transactionGlobalSuccess is
                        // overwritten here instead of combined.
                        ceretraceFounded.SynchedDate = DateTime.Now;

                        transactionGlobalSuccess = await _ceretraceRepository.UpdateItemAsync(ceretraceFounded);
                    } 
                }

                var success = transactionGlobalSuccess && transactionElementsSuccess && transactionItemsSuccess;
                
                // The items figure counts the elements that have options, not the individual
                // options.
                _puxLogger.Info(success ? $"Sauvegarde effectuée avec succès ({ceretrace.Elements?.Count()} propriétés & {ceretrace.Elements?.Where(x => x.Items != null && x.Items.Any()).Select(x => x.Items).Count()} items)" : "Cérétrace non sauvegardé");

                // Cleanup runs even when the save failed.
                if (calnorexIdBeforeDuplication != null)
                {
                    // On supprime le vieux céré s'il a les mêmes données pour ne pas faire doublon ...
                    await DeleteOldCeretraceAndChildrenWithSameValues(ceretrace, calnorexIdBeforeDuplication.Value);
                }

                return success;
            }
            catch (Exception ex)
            {
                _puxLogger.Error(null, ex);
                return false;
            }
        }
    }
}
