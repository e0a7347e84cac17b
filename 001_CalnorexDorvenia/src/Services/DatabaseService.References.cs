/*
 * Stores, clears and reads three kinds of local reference data: typed reference headers with their
 * lines, product references, and agricultural references. Each Set method runs the same steps in
 * order. It does an optional full truncate when the DTO sets DeleteAll, then an insert-or-replace
 * of the incoming rows, then a cleanup of obsolete rows. Reads and truncates of typed and product
 * references are limited to the current user id from the preferences helper, while agricultural
 * queries filter only by type. Each method catches exceptions, logs them and returns false, null
 * or an empty string instead of throwing.
 */
using Calnorex.Dorvenia.Commons.Enums;
using Calnorex.Dorvenia.Helpers.Interfaces;
using Calnorex.Dorvenia.Model.DTOs.Down;
using Calnorex.Dorvenia.Model.Entities;
using Calnorex.Dorvenia.Repositories.Interfaces;
using Calnorex.Dorvenia.Services.Interfaces;
using PageUpX.Core.Log;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Calnorex.Dorvenia.Services
{
    public partial class DatabaseService : IDatabaseService
    {
        /// <summary>
        /// Références.
        /// </summary>
        public async Task<bool> SetReferences(ReferenceType type, ReferencesDownDto dto)
        {
            // Stops at the first failing step and returns false, so a failed truncate leaves the
            // incoming rows unwritten. True means every step that ran succeeded.
            try
            {
                if (dto == null)
                    return false;

                // Supprimer toutes les références.
                if (dto.DeleteAll)
                    if (!await TruncateReferences(type))
                        return false;

                // A null or empty References list skips writing both the header and the lines, but
                // the obsolete cleanup below still runs.
                if (dto.References?.Any() == true)
                {
                    // MàJ entête
                    var references = new ReferencesEntity(dto, type);
                    // The lines below are built with references.Id read after this header write,
                    // so the header must be written before them.
                    if (!await _referencesRepository.InsertOrReplaceItemAsync(references))
                        return false;

                    // MàJ ligne
                    var referenceItems = dto.References.Select(x => new ReferenceEntity(references.Id, type, x));
                    // referenceItems is a deferred Select. The repository call enumerates it and
                    // Count() in the log enumerates it again, building new entities each time.
                    if (!await _referenceRepository.InsertOrReplaceItemsAsync(referenceItems))
                        return false;

                    _puxLogger.Info($"Référentiels ({type}) insérés ou mis à jour : {referenceItems.Count()}");
                }

                // This runs even after a DeleteAll truncate or when no references arrived. A
                // cleanup failure returns false although the rows above were already written.
                if (!await DeleteObsoleteReferences())
                    return false;

                return true;
            }
            catch (Exception e)
            {
                _puxLogger.Error(ex: e);
                // Any exception in the steps above ends here, so the caller only sees false and
                // the cause is only in the log.
                return false;
            }
        }

        /// <summary>
        /// Suppression du référentiel.
        /// </summary>
        public async Task<bool> TruncateReferences(ReferenceType type)
        {
            // Deletes the header rows and line rows of the given type for the current user. Both
            // flags start true, so a type with no rows counts as success.
            try
            {
                _puxLogger.Info($"Suppression des référentiels {type} (truncate)...");

                bool isDeleted = true;
                bool isItemDeleted = true;

                // Headers are matched on ReferenceType, while lines below are matched on Type.
                var referencesEntities = await _referencesRepository.GetItemsAsync(x => x.UserId == _preferencesHelper.UserId && x.ReferenceType == type);
                if (referencesEntities?.Any() == true)
                {
                    isDeleted = await _referencesRepository.DeleteItemsAsync(referencesEntities);
                    _puxLogger.Info(isDeleted ? $"Références (entête) supprimées : {referencesEntities.Count()}" : "Données non supprimées");
                }

                // Line rows are still deleted when the header deletion above failed; that failure
                // is only reflected in the final result.
                var referenceEntities = await _referenceRepository.GetItemsAsync(x => x.UserId == _preferencesHelper.UserId && x.Type == type);
                if (referenceEntities?.Any() == true)
                {
                    // Because isItemDeleted starts true and is only set here, &= gives the same
                    // value as a plain assignment.
                    isItemDeleted &= await _referenceRepository.DeleteItemsAsync(referenceEntities);
                    _puxLogger.Info(isItemDeleted ? $"Références (item) supprimées : {referenceEntities.Count()}" : "Données non supprimées");
                }

                // True only if each delete that actually ran succeeded.
                return isDeleted && isItemDeleted;
            }
            catch (Exception e)
            {
                _puxLogger.Error(ex: e);
                return false;
            }
        }

        /// <summary>
        /// Suppressions des références obsolètes
        /// </summary>
        async Task<bool> DeleteObsoleteReferences()
        {
            // Selects every line flagged ToDelete with no user or type filter, so flagged rows of
            // all users and types are removed. Header rows are not touched.
            try
            {
                _puxLogger.Info("Suppression des référentiels à supprimer...");

                bool isDeleted = true;

                var entities = await _referenceRepository.GetItemsAsync(x => x.ToDelete);
                if (entities?.Any() == true)
                {
                    isDeleted = await _referenceRepository.DeleteItemsAsync(entities);
                    _puxLogger.Info(isDeleted ? $"Références (item) supprimées : {entities.Count()}" : "Données non supprimées");
                }

                return isDeleted;
            }
            catch (Exception ex)
            {
                _puxLogger.Error(ex: ex);
                return false;
            }
        }

        /// <summary>
        /// Récupérer les cultures.
        /// </summary>
        public async Task<IEnumerable<ReferenceEntity>> GetCultures()
        {
            try
            {
                // Returns null on an exception, so callers must handle null as well as an empty
                // sequence.
                return await _referenceRepository.GetItemsAsync(x => x.UserId == _preferencesHelper.UserId && x.Type == ReferenceType.Culture);
            }
            catch (Exception ex)
            {
                _puxLogger.Error(ex: ex);
                return null;
            }
        }

        /// <summary>
        /// Récupérer les communes.
        /// </summary>
        public async Task<IEnumerable<ReferenceAgriEntity>> GetCommunes()
        {
            try
            {
                // Agricultural references have no user filter, so communes are shared by all
                // users.
                return await _referenceAgriRepository.GetItemsAsync(x => x.Type == AgriReferenceType.Commune);
            }
            catch (Exception ex)
            {
                _puxLogger.Error(ex: ex);
                return null;
            }
        }

        /// <summary>
        /// Récupérer le nom de l'action.
        /// </summary>
        public async Task<string> GetActionName(long id)
        {
            try
            {
                // Several rows may match the id; the first one in repository order is used.
                var entities = await _referenceRepository.GetItemsAsync(x => x.UserId == _preferencesHelper.UserId && x.Type == ReferenceType.Action && x.ReferenceId == id);

                // No match, a null name and a failure all give an empty string, so callers cannot
                // tell these cases apart.
                return entities?.FirstOrDefault()?.Name ?? string.Empty;
            }
            catch (Exception e)
            {
                _puxLogger.Error(ex: e);
                return string.Empty;
            }
        }

        /// <summary>
        /// Récupérer les actions.
        /// </summary>
        public async Task<IEnumerable<ReferenceEntity>> GetActions()
        {
            try
            {
                return await _referenceRepository.GetItemsAsync(x => x.UserId == _preferencesHelper.UserId && x.Type == ReferenceType.Action);
            }
            catch (Exception e)
            {
                _puxLogger.Error(ex: e);
                return null;
            }
        }

        /// <summary>
        /// Récupérer les références produits
        /// </summary>
        public async Task<IEnumerable<ReferenceProductEntity>> GetProductReferences()
        {
            try
            {
                // Returns null on an exception, like the other getters.
                return await _referenceProductRepository.GetItemsAsync(x => x.UserId == _preferencesHelper.UserId);
            }
            catch (Exception e)
            {
                _puxLogger.Error(ex: e);
                return null;
            }
        }

        /// <summary>
        /// Récupérer la date de dernière MàJ
        /// </summary>
        public async Task<DateTime?> GetProductReferencesLastUpdateDate()
        {
            try
            {
                var entities = await _referenceProductRepository.GetItemsAsync(x => x.UserId == _preferencesHelper.UserId);

                // The Any check makes an empty set return null without calling Max. For example,
                // rows updated at 10:00 and 12:30 give 12:30.
                if (entities?.Any() == true)
                    return entities.Max(x => x.UpdatedAt);

                return null;
            }
            catch (Exception e)
            {
                _puxLogger.Error(ex: e);
                return null;
            }
        }

        /// <summary>
        /// Produit phyto-sanitaires.
        /// </summary>
        public async Task<bool> SetProductReferences(ReferencesProductDownDto dto)
        {
            // Same flow as SetReferences but without a header: truncate if asked, write the rows,
            // then clean up flagged rows.
            try
            {
                if (dto == null)
                    return false;

                // Supprimer toutes les références.
                if (dto.DeleteAll)
                    if (!await TruncateProductReferences())
                        return false;

                if (dto.References?.Any() == true)
                {
                    // MàJ ligne
                    var referenceItems = dto.References.Select(x => new ReferenceProductEntity(x));
                    // The entities are built from the DTO items alone, and the deferred Select is
                    // enumerated again by Count() in the log below.
                    if (!await _referenceProductRepository.InsertOrReplaceItemsAsync(referenceItems))
                        return false;

                    _puxLogger.Info($"Référentiel produit insérés ou mis à jour : {referenceItems.Count()}");
                }

                // This runs even when nothing was written; a cleanup failure turns the whole call
                // into false.
                if (!await DeleteObsoleteProductReferences())
                    return false;

                return true;
            }
            catch (Exception e)
            {
                _puxLogger.Error(ex: e);
                return false;
            }
        }

        /// <summary>
        /// Suppression du référentiel produit.
        /// </summary>
        public async Task<bool> TruncateProductReferences()
        {
            try
            {
                _puxLogger.Info($"Suppression du référentiel produit (truncate)...");

                // Starts true so that a user with no product rows counts as a successful truncate.
                bool isDeleted = true;

                // Only the current user's product rows are selected, so other users' product data
                // is kept.
                var entities = await _referenceProductRepository.GetItemsAsync(x => x.UserId == _preferencesHelper.UserId);

                if (entities?.Any() == true)
                {
                    isDeleted = await _referenceProductRepository.DeleteItemsAsync(entities);
                    _puxLogger.Info(isDeleted ? $"Références supprimées : {entities.Count()}" : "Données non supprimées");
                }

                return isDeleted;
            }
            catch (Exception e)
            {
                _puxLogger.Error(ex: e);
                return false;
            }
        }

        /// <summary>
        /// Suppressions des products references obsolètes
        /// </summary>
        async Task<bool> DeleteObsoleteProductReferences()
        {
            try
            {
                _puxLogger.Info("Suppression du référentiel produit à supprimer...");

                bool isDeleted = true;

                // This filter has no user condition, so flagged product rows of every user are
                // deleted.
                var entities = await _referenceProductRepository.GetItemsAsync(x => x.ToDelete);

                if (entities?.Any() == true)
                {
                    isDeleted = await _referenceProductRepository.DeleteItemsAsync(entities);
                    _puxLogger.Info(isDeleted ? $"Références supprimées : {entities.Count()}" : "Données non supprimées");
                }

                // True when there was nothing flagged or the delete succeeded.
                return isDeleted;
            }
            catch (Exception ex)
            {
                _puxLogger.Error(ex: ex);
                return false;
            }
        }

        /// <summary>
        /// Récupérer la date de dernière MàJ référentiels agricoles.
        /// </summary>
        public async Task<DateTime?> GetAgriReferencesLastUpdateDate(AgriReferenceType type)
        {
            try
            {
                // Matches on type only, so the date reflects the latest UpdatedAt across all
                // users' rows of that type.
                var entities = await _referenceAgriRepository.GetItemsAsync(x => x.Type == type);

                if (entities?.Any() == true)
                    return entities.Max(x => x.UpdatedAt);

                return null;
            }
            catch (Exception e)
            {
                _puxLogger.Error(ex: e);
                return null;
            }
        }

        /// <summary>
        /// Référentiels agricoles.
        /// </summary>
        public async Task<bool> SetAgriReferences(AgriReferenceType type, ReferencesAgriDownDto dto)
        {
            // Returns false for a null DTO, for any failing step or on an exception. Steps stop at
            // the first failure.
            try
            {
                if (dto == null)
                    return false;

                // Supprimer toutes les références.
                if (dto.DeleteAll)
                    if (!await TruncateAgriReferences(type))
                        return false;

                // A null or empty References list skips the write, but cleanup still runs.
                if (dto.References?.Any() == true)
                {
                    // MàJ ligne
                    var references = dto.References.Select(x => new ReferenceAgriEntity(x, type, dto.UpdatedAt ?? DateTime.Now));
                    // Each row is stamped with dto.UpdatedAt, or with DateTime.Now when that is
                    // null. This stamp feeds GetAgriReferencesLastUpdateDate. Because the Select
                    // is deferred, DateTime.Now is read per item each time the sequence is
                    // enumerated, here and again by Count() in the log.
                    if (!await _referenceAgriRepository.InsertOrReplaceItemsAsync(references))
                        return false;

                    _puxLogger.Info($"Référentiels ({type}) insérés ou mis à jour : {references.Count()}");
                }

                // A cleanup failure makes the method return false even though the rows above were
                // written.
                if (!await DeleteObsoleteAgriReferences())
                    return false;

                return true;
            }
            catch (Exception e)
            {
                _puxLogger.Error(ex: e);
                return false;
            }
        }

        /// <summary>
        /// Suppression du référentiel agricole.
        /// </summary>
        public async Task<bool> TruncateAgriReferences(AgriReferenceType type)
        {
            // Removes every agricultural row of the given type, whichever user it came from.
            try
            {
                _puxLogger.Info($"Suppression des référentiels {type} (truncate)...");

                // Starts true so that a type with no rows counts as success.
                bool isDeleted = true;

                var entities = await _referenceAgriRepository.GetItemsAsync(x => x.Type == type);

                if (entities?.Any() == true)
                {
                    isDeleted = await _referenceAgriRepository.DeleteItemsAsync(entities);
                    _puxLogger.Info(isDeleted ? $"Références supprimées : {entities.Count()}" : "Données non supprimées");
                }

                // False only when a delete ran and failed, or when an exception was caught.
                return isDeleted;
            }
            catch (Exception e)
            {
                _puxLogger.Error(ex: e);
                return false;
            }
        }
    }
}
