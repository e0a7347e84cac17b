/*
 * Saves a downloaded quotation header and its per-market history, then deletes item rows flagged
 * ToDelete, optionally truncating header and item tables first. The read methods give each item a
 * name and position from the current user's reference quotations, drop items without a name and
 * sort the rest. GetOffersLastUpdateDate joins offers, groups and items to find the latest update
 * for one harvest year. Each method logs exceptions and returns false or null instead of throwing.
 */
using PageUpX.Core.Log;
using Calnorex.Dorvenia.Helpers.Interfaces;
using Calnorex.Dorvenia.Model.DTOs.Down;
using Calnorex.Dorvenia.Model.Entities;
using Calnorex.Dorvenia.Repositories.Interfaces;
using Calnorex.Dorvenia.Services.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Calnorex.Dorvenia.Services
{
    public partial class DatabaseService : IDatabaseService
    {
        /// <summary>
        /// Steps run in order and each failure returns false at once; earlier steps are not undone,
        /// so a failed history insert leaves the new header saved.
        /// </summary>
        public async Task<bool> SetQuotationsDetailHistory(QuotationsDetailDownDto dto)
        {
            try
            {
                if (dto == null) return false;

                // DeleteAll empties only the header and item tables; the history rows written
                // below are left in place.
                if (dto.DeleteAll)
                    if (!await TruncateQuotationsDetail()) return false;

                // Sauvegarde des cotations du jour en cours.
                var quotations = new QuotationsDetailEntity(dto);
                if (!await _quotationsDetailRepository.InsertOrReplaceItemAsync(quotations)) return false;

                if (dto.Markets?.Any() ?? false)
                {
                    // The references are the current user's rows; here they supply market names by
                    // MarketCode, while the read methods match them by Id.
                    var references = await _referenceQuotationRepository.GetItemsAsync(x => x.UserId == _preferencesHelper.UserId);

                    // Sauvegarde de l'historique des cotations.
                    var quotationItems = dto.Markets.SelectMany(market => market.Details.Select(x => new QuotationDetailHistoryEntity(quotations.Id, references.FirstOrDefault(reference => reference.MarketCode == x.MarketCode)?.MarketName, market.IsClosed, market.Date, x)));
                    // quotationItems turns every detail of every market into one history row with
                    // the saved header's Id, its market's closed flag and date, and the name of
                    // the first reference sharing its MarketCode, or null when none does.
                    if (!await _quotationDetailHistoryRepository.InsertOrReplaceItemsAsync(quotationItems)) return false;

                    _puxLogger.Info($"Cotations insérées ou mises à jour : {quotationItems.Count()}");
                }

                // Purging runs even when no markets were sent, so flagged item rows are removed on
                // every save that gets this far.
                if (!await DeleteObsoleteQuotationsDetail()) return false;

                return true;
            }
            catch (Exception e)
            {
                _puxLogger.Error(null, e);
                return false;
            }
        }

        /// <summary>
        /// Retourne le dernier jeu de cotations téléchargé.
        /// </summary>
        public async Task<IEnumerable<QuotationDetailEntity>> GetQuotationDetails()
        {
            try
            {
                var entities = await _quotationDetailRepository.GetItemsAsync();

                var references = await _referenceQuotationRepository.GetItemsAsync(x => x.UserId == _preferencesHelper.UserId);

                // ToList runs the projection once, so the names and positions set here stay on the
                // list that is filtered and sorted below; a null repository result makes the
                // method return null.
                entities = entities?
                    .Select(x => 
                    { 
                        x.Name = references.FirstOrDefault(reference => reference.Id == x.QuotationId)?.ShortName;
                        // An item with no matching reference gets position 99 but also a null
                        // Name, so the filter below drops it.
                        x.Position = references.FirstOrDefault(reference => reference.Id == x.QuotationId)?.Position ?? 99;
                        return x;
                    })
                    .ToList();

                // The returned sequence is lazy over the list: items with an empty or missing name
                // are skipped and the rest come in ascending Position order.
                return entities?.Where(x => !string.IsNullOrEmpty(x.Name))
                    .OrderBy(x => x.Position);
            }
            catch (Exception e)
            {
                _puxLogger.Error(null, e);
                return null;
            }
        }

        /// <summary>
        /// Retourne l'historique des cotations par produit.
        /// </summary>
        public async Task<IEnumerable<QuotationDetailHistoryEntity>> GetQuotationDetailsHistory(string quotationId)
        {
            try
            {
                // Every row shares the requested quotationId, so the lookup below gives all of
                // them the same name and position.
                var entities = await _quotationDetailHistoryRepository.GetItemsAsync(x => x.QuotationId == quotationId);

                var references = await _referenceQuotationRepository.GetItemsAsync(x => x.UserId == _preferencesHelper.UserId);

                entities = entities?
                    .Select(x =>
                    {
                        x.Name = references.FirstOrDefault(reference => reference.Id == x.QuotationId)?.ShortName;
                        x.Position = references.FirstOrDefault(reference => reference.Id == x.QuotationId)?.Position ?? 99;
                        return x;
                    })
                    .ToList();

                // Keeps entries whose calendar date is at most three months before today, newest
                // first; if today is the 20th, an entry dated the 20th three months earlier is
                // kept and one dated the 19th is not.
                return entities?.Where(x => !string.IsNullOrEmpty(x.Name)
                    && (x.Date.Date >= DateTime.Now.Date.AddMonths(-3)))
                    .OrderByDescending(x => x.Date);
            }
            catch (Exception e)
            {
                _puxLogger.Error(null, e);
                return null;
            }
        }

        /// <summary>
        /// Vide les cotations (entête et items) de la BDD.
        /// </summary>
        public async Task<bool> TruncateQuotationsDetail()
        {
            try
            {
                _puxLogger.Info("Suppression des cotations (truncate)...");

                // Each table is dropped only when it holds rows; the DropAsync result is only
                // logged, so the method returns true unless an exception occurs.
                if (await _quotationsDetailRepository.Any())
                {
                    _puxLogger.Info((await _quotationsDetailRepository.DropAsync(true)) ? "Cotations (entête) supprimées" : "Données non supprimées");
                }

                if (await _quotationDetailRepository.Any())
                {
                    _puxLogger.Info((await _quotationDetailRepository.DropAsync(true)) ? "Cotations (items) supprimées" : "Données non supprimées");
                }

                return true;
            }
            catch (Exception e)
            {
                _puxLogger.Error(null, e);
                return false;
            }
        }

        /// <summary>
        /// Supprime en base de données toutes les lignes de cotations à supprimer.
        /// Pas de suppression de l'entête des cotations, même s'il n'y a plus d'items associés.
        /// </summary>
        private async Task<bool> DeleteObsoleteQuotationsDetail()
        {
            try
            {
                _puxLogger.Info("Suppression des cotations à supprimer...");

                // Starting at true makes an empty set of flagged rows count as success.
                var isDeleted = true;

                var entities = await _quotationDetailRepository.GetItemsAsync(x => x.ToDelete);

                if (entities?.Any() ?? false)
                {
                    isDeleted = await _quotationDetailRepository.DeleteItemsAsync(entities);      
                    _puxLogger.Info(isDeleted ? $"Cotations (items) supprimées : {entities.Count()}" : "Données non supprimées");
                }

                return isDeleted;
            }
            catch (Exception e)
            {
                _puxLogger.Error(null, e);
                return false;
            }
        }

        /// <summary>
        /// Retourne la date de la dernière mise à jour des cours des matières premières.
        /// Null si aucun cours enregistré.
        /// </summary>
        public async Task<DateTime?> GetOffersLastUpdateDate(int harvestYear)
        {
            try
            {
                var cultureOffers = await _cultureOfferRepository.GetItemsAsync();
                // Returns null as soon as offers, groups or items for the harvest year are
                // missing, before any join is tried.
                if (cultureOffers?.Any() ?? false)
                {
                    var cultureGroups = await _cultureOfferGroupRepository.GetItemsAsync();
                    if (cultureGroups?.Any() ?? false)
                    {
                        var cultureItems = await _cultureOfferItemRepository.GetItemsAsync(x => x.HarvestYear == harvestYear);
                        if (cultureItems?.Any() ?? false)
                        {
                            // An item counts only when its GroupId matches a group whose OfferId
                            // matches a loaded offer; items whose group or offer is absent do not
                            // affect the maximum.
                            var entities = cultureOffers.Join(
                                cultureGroups,
                                cultureOffer => cultureOffer.Id,
                                cultureGroup => cultureGroup.OfferId,
                                (cultureOffer, cultureGroup) => new { cultureOffer, cultureGroup })
                                .Join(
                                cultureItems,
                                a => a.cultureGroup.Id,
                                cultureItem => cultureItem.GroupId,
                                (a, cultureItem) => cultureItem);

                            if (entities?.Any() ?? false)
                            {
                                return entities.Max(x => x.UpdatedAt);
                            }
                        }
                    }
                }

                return null;
            }
            catch (Exception e)
            {
                _puxLogger.Error(null, e);
                return null;
            }
        }
    }
}
