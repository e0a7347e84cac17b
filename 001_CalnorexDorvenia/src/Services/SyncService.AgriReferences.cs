/*
 * Pages reference data in from the request service and writes each page to the local database,
 * passing the last stored update date with every request. All four loaders share one loop: request
 * page N, stop on a failed API result, store the page, and ask for the next page only while the
 * current one came back full. The two overloads that take a type also collect the fetched entries
 * and return them. The two parameterless loaders only store data, and first require agri mode and
 * the Ceretrace permission. Exceptions are logged and shown as a toast, and the returning loaders
 * then yield null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Calnorex.Dorvenia.Commons.Enums;
using Calnorex.Dorvenia.Model;
using Calnorex.Dorvenia.Model.BusinessModel;
using Calnorex.Dorvenia.Model.DTOs.Down;
using Calnorex.Dorvenia.Model.DTOs.Up;
using Calnorex.Dorvenia.Services.Interfaces;
using Xamarin.Forms;

namespace Calnorex.Dorvenia.Services
{
    public partial class SyncService : ISyncService
    {
        #region Reference

        /// <summary>
        /// Returns only the entries fetched during this call, not everything stored locally, or
        /// null if an exception was thrown.
        /// </summary>
        public async Task<IEnumerable<ReferenceDownDto>> LoadReferences(ReferenceType type, string searchText = null)
        {
            try
            {
                var references = new List<ReferenceDownDto>();
                // Read once before the loop, so every page request uses the same date even though
                // SetReferences stores each page as it arrives.
                var lastUpdate = await DatabaseService.GetReferencesLastUpdateDate(type);

                var page = 1;
                var hasNextPage = true;

                while (hasNextPage)
                {
                    // Cleared first so that any page which is not full, or has no result, ends the
                    // loop.
                    hasNextPage = false;
                    var result = await _requestService.GetReferences(type, page, lastUpdate, searchText);

                    // Leaving the loop here still returns the pages gathered so far.
                    if (!CheckForApiResult(result?.ApiResult, "Une erreur est survenue lors de la récupération du référentiel")) break;

                    if (result?.Result != null)
                    {
                        if (result.Result.References?.Any() == true)
                            references.AddRange(result.Result.References);

                        // The whole page result is stored, even when its References list is empty.
                        await DatabaseService.SetReferences(type, result.Result);

                        // Worked example: with Limit 50, a page of 50 entries asks for page 2,
                        // while a page of 37 entries ends the loop. A null or empty list also ends
                        // it.
                        hasNextPage = result.Result.References?.Any() == true &&
                                      result.Result.Limit <= result.Result.References.Count();
                    }

                    // When Result is null, hasNextPage stays false, so this increment has no
                    // further effect.
                    page++;
                }

                return references;
            }
            catch (Exception ex)
            {
                LoggerService.Error(null, ex);
                SendToast("Une erreur est survenue lors de la récupération du référentiel");
                return null;
            }
        }

        #endregion

        #region AgriReference

        /// <summary>
        /// Loads every agri reference type in one pass and returns nothing; callers read the data
        /// back from the database.
        /// </summary>
        public async Task LoadAgriReferences()
        {
            try
            {
                if (!_preferencesHelper.IsModeAgri)
                    return;

                var allowed = await IsPermissionAllowed(PermissionCode.Ceretrace);

                if (!allowed)
                    return;

                // Each enum value is paged on its own, with its own stored update date and its own
                // page counter starting at 1.
                var types = Enum.GetValues(typeof(AgriReferenceType)) as AgriReferenceType[];
                foreach (var type in types)
                {
                    var lastUpdate = await DatabaseService.GetAgriReferencesLastUpdateDate(type);

                    var page = 1;
                    var hasNextPage = true;

                    while (hasNextPage)
                    {
                        hasNextPage = false;
                        SetBusyMessage($"Chargement du référentiel {type} ({page})...");
                        var result = await _requestService.GetAgriReferences(type, page, lastUpdate, null);

                        // The break only stops the current type, and the foreach goes on to the
                        // next one.
                        if (!CheckForApiResult(result?.ApiResult, "Une erreur est survenue lors de la récupération du référentiel")) break;

                        if (result?.Result != null)
                        {
                            await DatabaseService.SetAgriReferences(type, result.Result);

                            hasNextPage = result.Result.References?.Any() == true &&
                                          result.Result.Limit <= result.Result.References.Count();
                        }

                        page++;
                    }
                }
            }
            catch (Exception ex)
            {
                LoggerService.Error(null, ex);
                SendToast("Une erreur est survenue lors de la récupération du référentiel");
            }
        }

        /// <summary>
        /// Works like LoadReferences for a single agri type and also updates the busy message.
        /// Unlike the bulk loader, it does no agri mode or permission check.
        /// </summary>
        public async Task<IEnumerable<ReferenceAgriDownDto>> LoadAgriReferences(AgriReferenceType type, string searchText = null)
        {
            try
            {
                var references = new List<ReferenceAgriDownDto>();
                var lastUpdate = await DatabaseService.GetAgriReferencesLastUpdateDate(type);

                var page = 1;
                var hasNextPage = true;

                while (hasNextPage)
                {
                    hasNextPage = false;
                    SetBusyMessage($"Chargement du référentiel {type} ({page})...");
                    var result = await _requestService.GetAgriReferences(type, page, lastUpdate, searchText);

                    if (!CheckForApiResult(result?.ApiResult, "Une erreur est survenue lors de la récupération du référentiel")) break;

                    if (result?.Result != null)
                    {
                        if (result.Result.References?.Any() == true)
                            references.AddRange(result.Result.References);

                        await DatabaseService.SetAgriReferences(type, result.Result);

                        hasNextPage = result.Result.References?.Any() == true &&
                                      result.Result.Limit <= result.Result.References.Count();
                    }

                    page++;
                }

                return references;
            }
            catch (Exception ex)
            {
                LoggerService.Error(null, ex);
                SendToast("Une erreur est survenue lors de la récupération du référentiel");
                return null;
            }
        }

        /// <summary>
        /// Pages the parcel references as one stream, with no split by type.
        /// </summary>
        public async Task LoadAgriParcelleReferences()
        {
            try
            {
                if (!_preferencesHelper.IsModeAgri)
                    return;

                var allowed = await IsPermissionAllowed(PermissionCode.Ceretrace);

                if (!allowed)
                    return;

                var lastUpdate = await DatabaseService.GetAgriParcelleReferencesLastUpdateDate();

                var page = 1;
                var hasNextPage = true;

                while (hasNextPage)
                {
                    hasNextPage = false;
                    SetBusyMessage($"Chargement des parcelles ({page})...");
                    // The search argument comes second here, before the update date.
                    var result = await _requestService.GetAgriParcelleReferences(page, null, lastUpdate);

                    // Unlike the other loaders, a failed result here returns from the whole
                    // method.
                    if (!CheckForApiResult(result?.ApiResult, "Une erreur est survenue lors de la récupération du référentiel")) return;

                    if (result?.Result != null)
                    {
                        await DatabaseService.SetAgriParcelleReferences(result.Result);

                        hasNextPage = result.Result.References?.Any() == true &&
                                      result.Result.Limit <= result.Result.References.Count();
                    }

                    page++;
                }
            }
            catch (Exception ex)
            {
                LoggerService.Error(null, ex);
                SendToast("Une erreur est survenue lors de la récupération du référentiel");
            }
        }

        #endregion
    }
}
