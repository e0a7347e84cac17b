/*
 * Keeps the locally stored agricultural, parcel and quotation reference tables in step with
 * downloaded DTOs, and reports when each was last updated. The setters follow one order: an
 * optional full wipe, then insert-or-replace of the incoming rows, then removal of every row
 * flagged ToDelete. The methods share the class's repositories, the logger and the preferences
 * helper, which supplies the harvest year and user id used to scope the date lookups. Every method
 * catches its own exceptions and logs them, so callers see false or null instead of an exception.
 */
#region Usings

using System;
using System.Linq;
using System.Threading.Tasks;
using Calnorex.Dorvenia.Commons.Enums;
using Calnorex.Dorvenia.Helpers.Interfaces;
using Calnorex.Dorvenia.Model.DTOs.Down;
using Calnorex.Dorvenia.Model.Entities;
using Calnorex.Dorvenia.Repositories.Interfaces;
using Calnorex.Dorvenia.Services.Interfaces;
using PageUpX.Core.Log;

#endregion

namespace Calnorex.Dorvenia.Services
{
    /// <summary>
    /// Service de base de données
    /// </summary>
    public partial class DatabaseService : IDatabaseService
    {
        #region Methods

        #region Agri references

        /// <summary>
        /// Supprime les référentiels obsolètes
        /// </summary>
        private async Task<bool> DeleteObsoleteAgriReferences()
        {
            try
            {
                _puxLogger.Info("Suppression des référentiels à supprimer...");

                // Starts as true so that finding nothing to delete counts as success.
                var isDeleted = true;

                var entities = await _referenceAgriRepository.GetItemsAsync(x => x.ToDelete);
                // A null or empty result skips the delete, and the method returns true.
                if (entities?.Any() == true)
                {
                    isDeleted = await _referenceAgriRepository.DeleteItemsAsync(entities);
                    _puxLogger.Info(isDeleted ? $"Références supprimées : {entities.Count()}" : "Données non supprimées");
                }

                return isDeleted;
            }
            catch (Exception e)
            {
                _puxLogger.Error(ex: e);
                // An exception is reported as false, which is the same result a failed delete
                // gives.
                return false;
            }
        }

        /// <summary>
        /// Mise à jour des référentiels secondaires
        /// </summary>
        /// <param name="type">Type</param>
        /// <param name="calnorexId">Code Calnorex</param>
        public async Task UpdateSecondaryAgriReferences(AgriReferenceType type, long? calnorexId)
        {
            try
            {
                // Without a Calnorex code there is nothing to match, so the call does nothing
                // rather than touching rows with a null code.
                if (calnorexId is null) return;
                var entities = await _referenceAgriRepository.GetItemsAsync(x => x.Type == type && x.CalnorexId == calnorexId);
                if (entities?.Any() == true)
                {
                    // The projection changes the loaded entities in place and passes them back for
                    // update, so every row with this type and code loses its secondary flag, not
                    // just one of them.
                    await _referenceAgriRepository.UpdateItemsAsync(entities.Select(x =>
                    {
                        x.IsSecondary = false;
                        return x;
                    }));
                }
            }
            catch (Exception e)
            {
                // Errors are only logged, so the caller cannot tell a failed update from a call
                // that had nothing to do.
                _puxLogger.Error(ex: e);
            }
        }

        #endregion
        
        #region Agri parcelle references

        /// <summary>
        /// Retourne la date de mise à jour du référentiel de parcelles
        /// </summary>
        public async Task<DateTime?> GetAgriParcelleReferencesLastUpdateDate()
        {
            try
            {
                // Only rows for the current harvest year count, so rows from other years do not
                // affect the date.
                var harvestYear = _preferencesHelper.CeretraceHarvestYear;
                var entities = await _referenceAgriParcelleRepository.GetItemsAsync(x => x.HarvestYear == harvestYear);
                // Returns the newest UpdatedAt, so rows stamped 10:00 and 12:00 give 12:00. When
                // no rows match, it returns null.
                return entities?.Any() == true
                    ? entities.Max(x => x.UpdatedAt)
                    : default;
            }
            catch (Exception e)
            {
                _puxLogger.Error(ex: e);
                return default;
            }
        }

        /// <summary>
        /// Met à jour le référentiel de parcelles
        /// </summary>
        /// <param name="dto">DTO du référentiel de parcelles</param>
        /// <returns>Vrai si enregistré</returns>
        public async Task<bool> SetAgriParcelleReferences(ReferencesAgriParcelleDownDto dto)
        {
            try
            {
                // A null DTO fails at once, and nothing is logged.
                if (dto == null) return false;

                // Delete all references
                if (dto.DeleteAll)
                    if (!await TruncateAgriParcelleReferences())
                        return false;

                // Persist references
                if (dto.References?.Any() == true)
                {
                    // The projection is lazy, so the logged count below is the number of incoming
                    // DTO items.
                    var references = dto.References.Select(x => new ReferenceAgriParcelleEntity(x));
                    // Stops before the obsolete cleanup when the write fails, so flagged rows stay
                    // in place.
                    if (!await _referenceAgriParcelleRepository.InsertOrReplaceItemsAsync(references)) return false;
                    _puxLogger.Info($"Référentiel parcelle insérés ou mis à jour : {references.Count()}");
                }

                // Delete obsolete references
                if (!await DeleteObsoleteAgriParcelleReferences()) return false;

                return true;
            }
            catch (Exception e)
            {
                _puxLogger.Error(ex: e);
                return false;
            }
        }

        /// <summary>
        /// Supprimer la table des référentiels
        /// </summary>
        public async Task<bool> TruncateAgriParcelleReferences()
        {
            try
            {
                _puxLogger.Info("Suppression du référentiel parcelle (truncate)...");

                var isDeleted = true;

                // Loads every row with no harvest-year filter, so the wipe clears all years and
                // deletes them as one batch.
                var entities = await _referenceAgriParcelleRepository.GetItemsAsync();
                if (entities?.Any() == true)
                {
                    isDeleted = await _referenceAgriParcelleRepository.DeleteItemsAsync(entities);
                    _puxLogger.Info(isDeleted ? $"Références supprimées : {entities.Count()}" : "Données non supprimées");
                }

                // True also when the table was already empty.
                return isDeleted;
            }
            catch (Exception e)
            {
                _puxLogger.Error(ex: e);
                return false;
            }
        }

        /// <summary>
        /// Supprime les référentiels obsolètes parcelle
        /// </summary>
        private async Task<bool> DeleteObsoleteAgriParcelleReferences()
        {
            try
            {
                _puxLogger.Info("Suppression du référentiel parcelle à supprimer...");

                var isDeleted = true;

                // Picks only rows flagged ToDelete, whatever harvest year they belong to.
                var entities = await _referenceAgriParcelleRepository.GetItemsAsync(x => x.ToDelete);
                if (entities?.Any() == true)
                {
                    isDeleted = await _referenceAgriParcelleRepository.DeleteItemsAsync(entities);
                    _puxLogger.Info(isDeleted ? $"Références supprimées : {entities.Count()}" : "Données non supprimées");
                }

                // A false result makes SetAgriParcelleReferences return false, even after its
                // insert has already succeeded.
                return isDeleted;
            }
            catch (Exception e)
            {
                _puxLogger.Error(ex: e);
                return false;
            }
        }
        #endregion
        
        #region ReferencesQuotation

        /// <summary>
        /// Retourne la date de mise à jour des référentiels (cotation)
        /// </summary>
        public async Task<DateTime?> GetReferencesQuotationLastUpdateDate()
        {
            try
            {
                // Scoped to the current user, so other users' stored quotation rows do not change
                // the result.
                var entities = await _referenceQuotationRepository.GetItemsAsync(x => x.UserId == _preferencesHelper.UserId);
                // Same rule as the parcel date: the newest UpdatedAt, or null when this user has
                // no rows.
                return entities?.Any() == true
                    ? entities.Max(x => x.UpdatedAt)
                    : (DateTime?)null;
            }
            catch (Exception e)
            {
                _puxLogger.Error(ex: e);
                return default;
            }
        }

        /// <summary>
        /// Met à jour les référentiels (cotation)
        /// </summary>
        /// <param name="dto">DTO des référentiels (cotation)</param>
        /// <returns>Vrai si enregistré</returns>
        public async Task<bool> SetReferencesQuotation(ReferencesQuotationDownDto dto)
        {
            try
            {
                // A null DTO fails without logging.
                if (dto == null) return false;

                // Delete all references
                if (dto.DeleteAll)
                    if (!await TruncateReferencesQuotation())
                        return false;

                // Persist quotation index entity
                var references = new ReferencesQuotationEntity(dto);
                // The index entity is written before its items because each item is built with its
                // Id as a link. If this write fails, no items are stored.
                if (!await _referencesQuotationRepository.InsertOrReplaceItemAsync(references)) return false;

                // Persist references items
                if (dto.References?.Any() == true)
                {
                    // Each item is tied to the index entity through references.Id.
                    var referenceItems = dto.References.Select(x => new ReferenceQuotationEntity(references.Id, x));
                    // Goes through a different repository from the index entity just written.
                    if (!await _referenceQuotationRepository.InsertOrReplaceItemsAsync(referenceItems)) return false;
                    _puxLogger.Info($"Référentiels (cotation) insérés ou mis à jour : {referenceItems.Count()}");
                }

                // Delete obsolete references
                if (!await DeleteObsoleteReferencesQuotation()) return false;

                return true;
            }
            catch (Exception e)
            {
                _puxLogger.Error(ex: e);
                // Any exception, including one thrown partway through the writes, returns false,
                // and rows already written are not rolled back here.
                return false;
            }
        }

        #endregion
        
        #endregion
    }
}
