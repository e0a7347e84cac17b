/*
 * Deletes quotation reference data and then removes the quotations, quotation details and detail
 * histories whose market code matches one of the removed references. The two deletion routines
 * follow the same pattern. Each selects references, deletes them, then loads each dependent table
 * in full, inner-joins it against the in-memory reference list on market code, and deletes the
 * matches. Each step's outcome is combined into one boolean. Any exception is logged and turned
 * into false, or into null for the home page date lookup, which returns the latest update time of
 * the home page data.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Calnorex.Dorvenia.Helpers.Interfaces;
using Calnorex.Dorvenia.Model.Entities;
using Calnorex.Dorvenia.Repositories.Interfaces;
using Calnorex.Dorvenia.Services.Interfaces;
using PageUpX.Core.Log;
using PageUpX.DataAccess;

namespace Calnorex.Dorvenia.Services
{
    public partial class DatabaseService : IDatabaseService
    {
        #region Méthodes privées

        /// <summary>
        /// Clears the current user's reference headers, whose Id is compared to the user id, and
        /// the user's reference items. Only when items exist does it delete the linked quotations,
        /// details and histories. Every flag starts true, so a step with nothing to delete counts
        /// as success. With no quotations stored, for example, quotationsIsDeleted stays true and
        /// only the other steps decide the result.
        /// </summary>
        public async Task<bool> TruncateReferencesQuotation()
        {
            try
            {
                _puxLogger.Info("Suppression des référentiels cotations (truncate)...");

                var isDeleted = true;
                var isItemsDeleted = true;
                var quotationsIsDeleted = true;
                var detailsIsDeleted = true;
                var historiesIsDeleted = true;

                // The header deletion does not depend on the item deletion below, so headers can
                // be removed even when the user has no items.
                var referencesEntities = await _referencesQuotationRepository.GetItemsAsync(x => x.Id == _preferencesHelper.UserId);

                if (referencesEntities?.Any() ?? false)
                {
                    isDeleted = await _referencesQuotationRepository.DeleteItemsAsync(referencesEntities);
                    _puxLogger.Info(isDeleted ? $"Références cotations (entête) supprimées : {referencesEntities.Count()}" : "Données non supprimées");
                }

                var entities = await _referenceQuotationRepository.GetItemsAsync(x => x.UserId == _preferencesHelper.UserId);

                if (entities?.Any() ?? false)
                {
                    isItemsDeleted = await _referenceQuotationRepository.DeleteItemsAsync(entities);
                    _puxLogger.Info(isItemsDeleted ? $"Références cotations (item) supprimées : {entities.Count()}" : "Données non supprimées");

                    // The joins below use the item list already fetched, so deleting the items
                    // first does not lose the market codes needed to find dependent rows.
                    var quotationsEntiies = await _quotationRepository.GetItemsAsync();

                    if (quotationsEntiies?.Any() ?? false)
                    {
                        // An inner join yields one element per matching pair, so the logged count
                        // is a number of pairs. If two references share a market code, one
                        // quotation appears twice in this result.
                        var quotationToDelete = quotationsEntiies.Join(entities, quotation => new { quotation.CodeMarche }, reference => new { CodeMarche = reference.MarketCode }, (quotation, reference) => quotation);

                        if (quotationToDelete?.Any() ?? false)
                            quotationsIsDeleted = await _quotationRepository.DeleteItemsAsync(quotationToDelete);

                        _puxLogger.Info(quotationsIsDeleted ? $"Détail de cotations supprimées : {quotationToDelete?.Count() ?? 0}" : "Données non supprimées");
                    }

                    var detailsEntities = await _quotationDetailRepository.GetItemsAsync();

                    if (detailsEntities?.Any() ?? false)
                    {
                        var detailsToDelete = detailsEntities.Join(entities, detail => new { detail.MarketCode }, reference => new { reference.MarketCode }, (detail, reference) => detail);

                        if (detailsToDelete?.Any() ?? false)
                            detailsIsDeleted = await _quotationDetailRepository.DeleteItemsAsync(detailsToDelete);

                        _puxLogger.Info(detailsIsDeleted ? $"Détail de cotations supprimées : {detailsToDelete?.Count() ?? 0}" : "Données non supprimées");
                    }

                    var quotationHistories = await _quotationDetailHistoryRepository.GetItemsAsync();

                    if (quotationHistories?.Any() ?? false)
                    {
                        var historiesToDelete = quotationHistories.Join(entities, history => new { CodeMarche = history.MarketCode }, reference => new { CodeMarche = reference.MarketCode }, (history, reference) => history);

                        if (historiesToDelete?.Any() ?? false)
                            historiesIsDeleted = await _quotationDetailHistoryRepository.DeleteItemsAsync(historiesToDelete);

                        _puxLogger.Info(historiesIsDeleted ? $"Historiques de cotations supprimés : {historiesToDelete.Count()}" : "Données non supprimées");
                    }
                }

                // A failure in any step makes the whole call return false, but rows already
                // deleted by earlier steps stay deleted.
                return isDeleted && quotationsIsDeleted && detailsIsDeleted && historiesIsDeleted && isItemsDeleted;
            }
            catch (Exception e)
            {
                // Any exception ends the run at that point and reports false, leaving earlier
                // deletions in place.
                _puxLogger.Error(ex: e);
                return false;
            }
        }

        /// <summary>
        /// Handles expired references for all users, unlike the per-user truncate above. It leaves
        /// headers untouched and cascades to quotations, details and histories in the same way.
        /// </summary>
        private async Task<bool> DeleteObsoleteReferencesQuotation()
        {
            try
            {
                _puxLogger.Info("Suppression des référentiels cotations à supprimer...");

                var isDeleted = true;
                var quotationsIsDeleted = true;
                var detailsIsDeleted = true;
                var historiesIsDeleted = true;

                // A row qualifies when flagged ToDelete or when the local clock has passed its
                // ExpirationDate. With ToDelete false and an expiration of yesterday, the row is
                // selected.
                var entities = await _referenceQuotationRepository.GetItemsAsync(x => x.ToDelete || DateTime.Now > x.ExpirationDate);

                if (entities?.Any() ?? false)
                {
                    isDeleted = await _referenceQuotationRepository.DeleteItemsAsync(entities);
                    _puxLogger.Info(isDeleted ? $"Références cotations supprimées : {entities.Count()}" : "Données non supprimées");

                    // Runs only when some references were selected. With none, every flag stays
                    // true and the method reports success without touching the dependent tables.
                    var quotationsEntiies = await _quotationRepository.GetItemsAsync();

                    if (quotationsEntiies?.Any() ?? false)
                    {
                        var quotationToDelete = quotationsEntiies.Join(entities, quotation => new { quotation.CodeMarche }, reference => new { CodeMarche = reference.MarketCode }, (quotation, reference) => quotation);

                        if (quotationToDelete?.Any() ?? false)
                            quotationsIsDeleted = await _quotationRepository.DeleteItemsAsync(quotationToDelete);

                        _puxLogger.Info(quotationsIsDeleted ? $"Détail de cotations supprimées : {quotationToDelete?.Count() ?? 0}" : "Données non supprimées");
                    }

                    var detailsEntities = await _quotationDetailRepository.GetItemsAsync();

                    if (detailsEntities?.Any() ?? false)
                    {
                        var detailsToDelete = detailsEntities.Join(entities, detail => new { detail.MarketCode }, reference => new { reference.MarketCode }, (detail, reference) => detail);

                        if (detailsToDelete?.Any() ?? false)
                            detailsIsDeleted = await _quotationDetailRepository.DeleteItemsAsync(detailsToDelete);

                        _puxLogger.Info(detailsIsDeleted ? $"Détail de cotations supprimées : {detailsToDelete?.Count() ?? 0}" : "Données non supprimées");
                    }

                    var quotationHistories = await _quotationDetailHistoryRepository.GetItemsAsync();

                    if (quotationHistories?.Any() ?? false)
                    {
                        var historiesToDelete = quotationHistories.Join(entities, history => new { CodeMarche = history.MarketCode }, reference => new { CodeMarche = reference.MarketCode }, (history, reference) => history);

                        if (historiesToDelete?.Any() ?? false)
                            historiesIsDeleted = await _quotationDetailHistoryRepository.DeleteItemsAsync(historiesToDelete);

                        _puxLogger.Info(historiesIsDeleted ? $"Historiques de cotations supprimés : {historiesToDelete.Count()}" : "Données non supprimées");
                    }
                }

                // Has no item flag like the truncate method, because the reference deletion result
                // is held in isDeleted.
                return isDeleted && quotationsIsDeleted && detailsIsDeleted && historiesIsDeleted;
            }
            catch (Exception e)
            {
                _puxLogger.Error(ex: e);
                return false;
            }
        }

        /// <summary>
        /// Returns the newest UpdatedAt across all home page rows, or null when there are none or
        /// the read fails.
        /// </summary>
        public async Task<DateTime?> GetHomePageLastUpdateDate()
        {
            try
            {
                var entities = await _homePageRepository.GetItemsAsync();
                // The ?? operator binds tighter than ?:, so the condition is (entities?.Any() ??
                // false). A null or empty result gives null, and Max is reached only when at least
                // one row exists, so it never runs on an empty sequence.
                return entities?.Any() ?? false ? (DateTime?)entities.Max(x => x.UpdatedAt) : null;
            }
            catch (Exception e)
            {
                _puxLogger.Error(ex: e);
                return null;
            }
        }

        #endregion
    }
}
