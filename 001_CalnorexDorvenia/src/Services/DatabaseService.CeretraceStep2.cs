/*
 * Builds the form data for a ceretrace's second step. It loads the step-2 form elements stored for
 * the record, joins each one to its child items, and wraps each as a FormViewWrapper with its view
 * and picker flags. These are appended after the wrapper's step-1 elements. When the record has no
 * step-2 elements, it searches synchronised records for the newest one whose step-1 values match
 * and reuses that record's step-2 elements, switching the wrapper to that record's CalnorexId.
 * GetPreviousCeretraceWithValuesIfExists runs a similar match limited to the same harvest year and
 * hands the found id to the id-based GetCeretraceWrapper overload.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Calnorex.Dorvenia.Helpers;
using Calnorex.Dorvenia.Model.EntityWrappers;
using Calnorex.Dorvenia.Model.Entities;
using Calnorex.Dorvenia.Services.Interfaces;
using Newtonsoft.Json;
using PageUpX.Core.Log;
using SQLite;
using Xamarin.Forms;
using Calnorex.Dorvenia.Repositories.Interfaces;
using PageUpX.DataAccess;
using System.Linq.Expressions;

namespace Calnorex.Dorvenia.Services
{
    public partial class DatabaseService : IDatabaseService
    {
        /// <summary>
        /// Returns the given wrapper with its element list rebuilt, or null when nothing could be
        /// loaded or an exception occurred.
        /// </summary>
        public async Task<CeretraceWrapper> GetCeretraceWrapper(CeretraceWrapper ceretrace)
        {
            try
            {
                // The literal 2 selects the elements of step 2 that belong to this record's
                // CalnorexId.
                var elementEntities = await _ceretraceFormElementRepository
                      .GetCeretraceElements(2, ceretrace.CalnorexId)
                      .ConfigureAwait(false);

                // A null result and an empty result both take the else branch, which looks for an
                // earlier matching record.
                if (elementEntities?.Any() == true)
                {
                    //if step number is 2 then load elements
                    var elementItemEntities = await _ceretraceFormElementItemRepository
                        .GetItemsAsync()
                        .ConfigureAwait(false);

                    // Every item is loaded and linked by ParentId to the element Id; because this
                    // is a GroupJoin, elements without items are kept with an empty items
                    // sequence.
                    var elementsWithItems = elementEntities.GroupJoin(elementItemEntities,
                        element => new { element.Id },
                        item => new { Id = item.ParentId },
                        (element, items) => new { element, items });

                    List<FormViewWrapper> elementsToAdd = new List<FormViewWrapper>();
                    foreach (var raw in elementsWithItems)
                    {
                        var element = raw.element;
                        var items = raw.items;
                        // Elements are processed one at a time, so elementsToAdd keeps the order
                        // of elementEntities.
                        var formElementItems = await GetFormPageViewItems(element, items);
                        var formPropertyShortName = await _referenceRepository.GetFormPropertyShortName(element.TypeId);

                        elementsToAdd.Add(new FormViewWrapper(element, element.ReferenceType)
                        {
                            CustomView = await GetView(element.TypeId, formElementItems),
                            IsMultiSelectionPicker = IsMultipleSelectionPicker(formPropertyShortName),
                            IsSearchablePicker = IsSearchablePicker(formPropertyShortName),
                            IsSearchableByApi = IsSearchableByApiPicker(formPropertyShortName),
                            Items = formElementItems
                        });
                    }

                    // Only step-1 elements are kept from the incoming wrapper, so any step-2
                    // elements it already held are replaced rather than duplicated. For example, 3
                    // step-1 and 2 step-2 elements plus 4 loaded ones give 7 elements.
                    var formElements = ceretrace.Elements.Where(x => x.StepNumber == 1).ToList();
                    formElements.AddRange(elementsToAdd);

                    ceretrace.Elements = formElements;
                    return ceretrace;
                }
                else
                {
                    // Only records with a SynchedDate are candidates; unlike
                    // GetPreviousCeretraceWithValuesIfExists, there is no harvest-year filter
                    // here.
                    var existingCeretraces = await _ceretraceRepository
                        .GetItemsAsync(x => x.SynchedDate.HasValue);

                    var existingElements = await _ceretraceFormElementRepository
                        .GetItemsAsync();

                    // Pairs each candidate with its own step-1 elements; the query is lazy and is
                    // evaluated again each time it is enumerated.
                    var previous = existingCeretraces?
                        .Select(x => new
                        {
                            ceretrace = x,
                            elements = existingElements?
                            .Where(element => element.StepNumber == 1 && element.CeretraceCalnorexId == x.CalnorexId)
                        });

                    // Sorting by CreatedAt descending means the most recent record whose step-1
                    // values match wins.
                    var existingCeretrace = previous?.OrderByDescending(x => x.ceretrace.CreatedAt)
                        .FirstOrDefault(x => CeretraceHelper.IsSameCeretraceValues(x.elements, ceretrace.Elements));

                    if (existingCeretrace != null)
                    {
                        _puxLogger.Info($"Reprise des données du cérétrace {existingCeretrace.ceretrace.CalnorexId}");
                        var lastCeretraceWithValues = existingCeretrace.ceretrace;

                        var lastElementEntities = await _ceretraceFormElementRepository
                             .GetCeretraceElements(2, lastCeretraceWithValues.CalnorexId)
                             .ConfigureAwait(false);

                        if (lastElementEntities?.Any() == true)
                        {
                            //if step number is 2 then load elements
                            var elementItemEntities = await _ceretraceFormElementItemRepository
                                .GetItemsAsync()
                                .ConfigureAwait(false);

                            var elementsWithItems = lastElementEntities.GroupJoin(elementItemEntities,
                                element => new { element.Id },
                                item => new { Id = item.ParentId },
                                (element, items) => new { element, items });

                            List<FormViewWrapper> elementsToAdd = new List<FormViewWrapper>();
                            foreach (var raw in elementsWithItems)
                            {
                                var element = raw.element;
                                var items = raw.items;
                                var formElementItems = await GetFormPageViewItems(element, items);
                                var formPropertyShortName = await _referenceRepository.GetFormPropertyShortName(element.TypeId);

                                elementsToAdd.Add(new FormViewWrapper(element, element.ReferenceType)
                                {
                                    CustomView = await GetView(element.TypeId, formElementItems),
                                    IsMultiSelectionPicker = IsMultipleSelectionPicker(formPropertyShortName),
                                    IsSearchablePicker = IsSearchablePicker(formPropertyShortName),
                                    IsSearchableByApi = IsSearchableByApiPicker(formPropertyShortName),
                                    Items = formElementItems
                                });
                            }

                            // The step-1 elements come from the matched record, loaded through the
                            // id overload, rather than from the incoming wrapper.
                            var duplicatedCeretrace = await GetCeretraceWrapper(lastCeretraceWithValues.CalnorexId);
                            var formElements = duplicatedCeretrace.Elements.Where(x => x.StepNumber == 1).ToList();
                            formElements.AddRange(elementsToAdd);

                            // The wrapper takes the matched record's CalnorexId, so it now refers
                            // to that record and not to the original one.
                            ceretrace.CalnorexId = lastCeretraceWithValues.CalnorexId;
                            ceretrace.Elements = formElements;

                            return ceretrace;
                        }
                    }

                    // Reached when no record matches or the matched record has no step-2 elements.
                    return null;
                }
            }
            catch (Exception ex)
            {
                // Callers receive null both for errors and for "nothing found", so the log is the
                // only place the two can be told apart.
                _puxLogger.Error(null, ex);
                return null;
            }
        }

        /// <summary>
        /// Finds the newest synchronised record from the same HarvestYear whose step-1 values match
        /// the wrapper's. It has no try/catch, so repository exceptions reach the caller.
        /// </summary>
        public async Task<CeretraceWrapper> GetPreviousCeretraceWithValuesIfExists(CeretraceWrapper ceretrace)
        {
            var existingCeretraces = await _ceretraceRepository
                         .GetItemsAsync(x => x.SynchedDate.HasValue && x.HarvestYear == ceretrace.HarvestYear);

            var existingElements = await _ceretraceFormElementRepository
                .GetItemsAsync();

            var previous = existingCeretraces?
                .Select(x => new
                {
                    ceretrace = x,
                    elements = existingElements?
                    .Where(element => element.StepNumber == 1 && element.CeretraceCalnorexId == x.CalnorexId)
                });

            // Because previous is lazy, Any and the Where below each run the value comparison, so
            // matching candidates are compared twice.
            if (previous?.Any(x => CeretraceHelper.IsSameCeretraceValues(x.elements, ceretrace.Elements)) == true)
            {
                var previousId = previous.Where(x => CeretraceHelper.IsSameCeretraceValues(x.elements, ceretrace.Elements))
                    .OrderByDescending(x => x.ceretrace.CreatedAt)
                    .First().ceretrace.CalnorexId;

                _puxLogger.Info($"Reprise des données du cérétrace {previousId}");
                // Returns a new wrapper for the matched record from the id overload and leaves the
                // incoming wrapper unchanged.
                return await GetCeretraceWrapper(previousId);
            }

            return null;
        }
    }
}
