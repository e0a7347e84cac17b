/*
 * Reads, replaces and prunes locally stored agricultural deliveries, delivery summary cards,
 * images and quotation details, as one part of the partial DatabaseService. Reads are scoped to
 * the user's selection: deliveries use the selected company id from the preferences helper, while
 * summary cards use a company-id string read from stored preferences. The Set methods load a
 * downloaded DTO in a fixed order: an optional full wipe when the DTO asks for it, then an
 * insert-or-replace of its items, then removal of rows flagged for deletion or past expiry. Every
 * public method catches exceptions, logs them and returns null or false, so callers see failure as
 * a value, not an exception.
 */
using Calnorex.Dorvenia.Model.DTOs.Down;
using Calnorex.Dorvenia.Model.DTOs.Up;
using Calnorex.Dorvenia.Model.Entities;
using Calnorex.Dorvenia.Repositories.Interfaces;
using Calnorex.Dorvenia.Services.Interfaces;
using PageUpX.Core.Log;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Calnorex.Dorvenia.Helpers.Interfaces;
using PageUpX.DataAccess;

namespace Calnorex.Dorvenia.Services
{
    public partial class DatabaseService : IDatabaseService
    {
        /// <summary>
        /// Returns the deliveries of the current scope that have not yet expired, typed as the base
        /// delivery entity. A null return means the query threw, which differs from an empty
        /// result.
        /// </summary>
        public async Task<IEnumerable<BaseDeliveryEntity>> GetDeliveriesAgri()
        {
            try
            {
                IEnumerable<DeliveryAgriEntity> entities;
                // A non-zero selected company narrows the query to that company. With zero, a row
                // is kept only when its own Companies list contains its CompanyId; for example,
                // Companies [3, 5] with CompanyId 5 matches, but CompanyId 7 does not.
                if (_preferencesHelper.SelectedCompanyId != 0)
                    entities = await _agriDeliveryRepository.GetItemsAsync(x => x.CompanyId == _preferencesHelper.SelectedCompanyId &&
                                                                               x.ExpirationDate > DateTime.Now);
                else
                    entities = await _agriDeliveryRepository.GetItemsAsync(x => x.Companies != null && x.Companies.Any() &&
                                                                               x.Companies.Contains(x.CompanyId) &&
                                                                               x.ExpirationDate > DateTime.Now);

                return entities;
            }

            catch (Exception ex)
            {
                _puxLogger.Error(null, ex);
                return null;
            }
        }

        /// <summary>
        /// Uses the same company scoping as GetDeliveriesAgri, but filters on harvest year
        /// (Recolte) instead of expiry, so expired rows still count toward the date.
        /// </summary>
        public async Task<DateTime?> GetDeliveriesAgriLastUpdateDate(int harvestYear)
        {
            try
            {
                IEnumerable<DeliveryAgriEntity> entities;
                if (_preferencesHelper.SelectedCompanyId != 0)
                    entities = await _agriDeliveryRepository.GetItemsAsync(x => x.CompanyId == _preferencesHelper.SelectedCompanyId &&
                                                                               x.Recolte == harvestYear);
                else
                    entities = await _agriDeliveryRepository.GetItemsAsync(x => x.Companies != null && x.Companies.Any() &&
                                                                               x.Companies.Contains(x.CompanyId) &&
                                                                               x.Recolte == harvestYear);

                // Returns the latest UpdatedAt among the matching rows; for example, rows updated
                // at 10:00 and 12:00 give 12:00. When no rows match, the Any check returns null
                // instead of calling Max.
                if (entities?.Any() == true)
                    return entities?.Max(x => x.UpdatedAt);

                return null;
            }
            catch (Exception e)
            {
                _puxLogger.Error(null, e);
                return null;
            }
        }

        /// <summary>
        /// Clears the whole agri delivery table. It returns true whether or not DropAsync reports
        /// success; only an exception yields false.
        /// </summary>
        public async Task<bool> TruncateDeliveriesAgri()
        {
            try
            {
                _puxLogger.Info($"Suppression des livraisons (truncate)...");
                // When the table is already empty, the drop is skipped and only the first log line
                // is written.
                if (await _agriDeliveryRepository.Any())
                {
                    var isDeleted = await _agriDeliveryRepository.DropAsync(true);
                    _puxLogger.Info(isDeleted ? $"Livraisons supprimées" : $"Données non supprimées");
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
        /// Removes rows flagged ToDelete and rows whose expiry date has passed. With nothing to
        /// remove it returns true without calling the repository.
        /// </summary>
        private async Task<bool> DeleteObsoleteDeliveriesAgri()
        {
            try
            {
                _puxLogger.Info($"Suppression des livraisons périmées et à supprimer...");

                var isDeleted = true;

                // Uses a strict less-than against the current time, so a row expiring exactly now
                // is neither removed here nor returned by GetDeliveriesAgri, which needs a later
                // expiry.
                var entities = await _agriDeliveryRepository.GetItemsAsync(x => x.ToDelete || x.ExpirationDate < DateTime.Now);
                if (entities?.Any() == true)
                {
                    isDeleted = await _agriDeliveryRepository.DeleteItemsAsync(entities);
                    _puxLogger.Info(isDeleted ? $"Livraisons supprimées : {entities.Count()}" : $"Données non supprimées");
                }

                return isDeleted;
            }
            catch (Exception e)
            {
                _puxLogger.Error(null, e);
                return false;
            }
        }

        #region Summary Deliveries

        public async Task<DateTime?> GetSummaryDeliveriesLastUpdateDate(int harvestYear)
        {
            try
            {
                // Scope key for summary cards: a non-zero stored farm id becomes its decimal
                // string (farm 42 gives "42"). Otherwise the stored company-ids string is used,
                // defaulting to empty.
                var selectedCompany = Xamarin.Essentials.Preferences.Get("SelectedFarmId", 0L);
                var CompanyIds = selectedCompany == 0 ? Xamarin.Essentials.Preferences.Get("SelectedCompanyIds", string.Empty) : selectedCompany.ToString();

                // CompanyIds is compared as a whole string, so a card matches only when its stored
                // value equals the preference text exactly. Expiry is not filtered here.
                var entities = await _summaryCardRepository.GetItemsAsync(x => x.HarvestYear == harvestYear &&
                                                                               x.CompanyIds == CompanyIds);
                if (entities?.Any() == true)
                    return entities?.Max(x => x.UpdateAt);

                return null;
            }
            catch (Exception e)
            {
                _puxLogger.Error(null, e);
                return null;
            }
        }

        /// <summary>
        /// Applies a downloaded summary batch: optional wipe, then insert-or-replace of the cards,
        /// then pruning. A null DTO or a failed insert returns false before pruning runs.
        /// </summary>
        public async Task<bool> SetSummaryDeliveries(DeliveriesSummaryDownDto dto)
        {
            try
            {
                if (dto == null)
                    return false;

                // The wipe comes before the insert so that a full refresh does not erase the cards
                // it is about to write.
                if (dto.DeleteAll)
                    await TruncateSummaryDeliveries();

                if (dto.Cartes?.Any() == true)
                {
                    // Every card is built with the DTO's own UpdatedAt. That makes the maximum
                    // used by GetSummaryDeliveriesLastUpdateDate the time of the latest batch.
                    var success = await _summaryCardRepository.InsertOrReplaceItemsAsync(dto.Cartes?.Select(x =>
                        new SummaryCardEntity(x, dto.UpdatedAt)));

                    if (!success)
                        return false;

                    _puxLogger.Info($"Synthèses livraison insérées ou mises à jour : {dto.Cartes?.Count()}");
                }

                // Pruning runs even when the DTO carried no cards, so flagged or expired cards are
                // still removed on an empty batch.
                if (!await DeleteObsoleteSummaryDeliveries())
                    return false;

                return true;
            }

            catch (Exception ex)
            {
                _puxLogger.Error(null, ex);
                return false;
            }
        }

        /// <summary>
        /// Uses the same scope string as GetSummaryDeliveriesLastUpdateDate, but also requires an
        /// expiry later than now.
        /// </summary>
        public async Task<IEnumerable<SummaryCardEntity>> GetSummaryDeliveries(int harvestYear)
        {
            try
            {
                var selectedCompany = Xamarin.Essentials.Preferences.Get("SelectedFarmId", 0L);
                var CompanyIds = selectedCompany == 0 ? Xamarin.Essentials.Preferences.Get("SelectedCompanyIds", string.Empty) : selectedCompany.ToString();

                return await _summaryCardRepository.GetItemsAsync(x => x.HarvestYear == harvestYear &&
                                                                       x.ExpirationDate > DateTime.Now &&
                                                                       x.CompanyIds == CompanyIds);
            }
            catch (Exception e)
            {
                _puxLogger.Error(null, e);
                return null;
            }
        }

        /// <summary>
        /// Like TruncateDeliveriesAgri, it reports true even when the drop does not delete, and
        /// false only on an exception.
        /// </summary>
        public async Task<bool> TruncateSummaryDeliveries()
        {
            try
            {
                _puxLogger.Info($"Suppression des synthèses livraisons (truncate)...");
                if (await _summaryCardRepository.Any())
                {
                    var isDeleted = await _summaryCardRepository.DropAsync(true);
                    _puxLogger.Info(isDeleted ? $"Synthèses livraisons supprimées" : $"Données non supprimées");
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
        /// Same rule as DeleteObsoleteDeliveriesAgri, applied to summary cards: flagged or expired
        /// rows go, and an empty match counts as success.
        /// </summary>
        private async Task<bool> DeleteObsoleteSummaryDeliveries()
        {
            try
            {
                _puxLogger.Info($"Suppression des synthèses livraisons périmées et à supprimer...");

                var isDeleted = true;

                var entities = await _summaryCardRepository.GetItemsAsync(x => x.ToDelete || x.ExpirationDate < DateTime.Now);
                if (entities?.Any() == true)
                {
                    isDeleted = await _summaryCardRepository.DeleteItemsAsync(entities);
                    _puxLogger.Info(isDeleted ? $"Synthèses livraisons supprimées : {entities.Count()}" : $"Données non supprimées");
                }

                return isDeleted;
            }
            catch (Exception e)
            {
                _puxLogger.Error(null, e);
                return false;
            }
        }

        #endregion

        #region Images

        /// <summary>
        /// Returns every stored image with no filter, or null if the read throws.
        /// </summary>
        public async Task<IEnumerable<ImageEntity>> GetImages()
        {
            try
            {
                return await _imageRepository.GetItemsAsync();
            }

            catch (Exception ex)
            {
                _puxLogger.Error(null, ex);
                return null;
            }
        }

        /// <summary>
        /// Each DTO becomes an ImageEntity from its Id and FileName. The logged count is the size
        /// of the input list.
        /// </summary>
        public async Task<bool> InsertImages(List<ImageFileDownDto> images)
        {
            try
            {
                var entities = await _imageRepository.InsertOrReplaceItemsAsync(images?.Select(x => new ImageEntity(x.Id, x.FileName)));
                if (!entities)
                    return false;

                _puxLogger.Info($"Images insérées ou mises à jour : {images.Count}");

                return true;
            }

            catch (Exception ex)
            {
                _puxLogger.Error(null, ex);
                return false;
            }
        }

        #endregion

        #region Quotations Detail

        /// <summary>
        /// Latest UpdatedAt across all quotation detail rows, whatever quotation they belong to, or
        /// null when the table is empty.
        /// </summary>
        public async Task<DateTime?> GetQuotationsDetailLastUpdateDate()
        {
            try
            {
                var entities = await _quotationDetailRepository.GetItemsAsync();
                if (entities?.Any() == true)
                    return entities?.Max(x => x.UpdatedAt);

                return null;
            }
            catch (Exception e)
            {
                _puxLogger.Error(null, e);
                return null;
            }
        }

        /// <summary>
        /// Same maximum, limited to history rows whose QuotationId equals the given id.
        /// </summary>
        public async Task<DateTime?> GetQuotationsDetailHistoryLastUpdateDate(string idQuotation)
        {
            try
            {
                var entities = await _quotationDetailHistoryRepository.GetItemsAsync(x => x.QuotationId == idQuotation);
                if (entities?.Any() == true)
                    return entities?.Max(x => x.UpdatedAt);

                return null;
            }
            catch (Exception e)
            {
                _puxLogger.Error(null, e);
                return null;
            }
        }

        /// <summary>
        /// Stores the quotations header first, then its per-market detail rows, then prunes. Any
        /// failing step returns false at once, and later steps do not run.
        /// </summary>
        public async Task<bool> SetQuotationsDetail(QuotationsDetailDownDto dto)
        {
            try
            {
                if (dto == null)
                    return false;

                /*WORKAROUND POUR FORCER LA SUPPRESSION DES INFOS DE COURS*/
                if (dto.DeleteAll)
                    if (!await TruncateQuotationsDetail())
                        return false;

                // The header entity is built before the details because each detail row refers to
                // quotations.Id.
                var quotations = new QuotationsDetailEntity(dto);
                if (!await _quotationsDetailRepository.InsertOrReplaceItemAsync(quotations))
                    return false;

                if (dto.Markets?.Any() == true)
                {
                    // Reference quotations are loaded once for the current user and searched in
                    // memory for each detail.
                    var references = await _referenceQuotationRepository.GetItemsAsync(x => x.UserId == _preferencesHelper.UserId);
                    // Each detail takes its market name from the current user's reference
                    // quotations, matched by MarketCode. When no reference matches, FirstOrDefault
                    // gives null and the market name is left null.
                    var quotationItems = dto.Markets.SelectMany(market => market.Details.Select(x =>
                        new QuotationDetailEntity(quotations.Id, references.FirstOrDefault(reference => reference.MarketCode == x.MarketCode)?.MarketName, market.IsClosed, market.Date, x)));

                    // quotationItems is a deferred LINQ query. The Count in the log below runs the
                    // projection again, building new entities.
                    if (!await _quotationDetailRepository.InsertOrReplaceItemsAsync(quotationItems))
                        return false;
                    _puxLogger.Info($"Cotations insérées ou mises à jour : {quotationItems.Count()}");
                }

                if (!await DeleteObsoleteQuotationsDetail())
                    return false;

                return true;
            }

            catch (Exception e)
            {
                _puxLogger.Error(null, e);
                return false;
            }
        }
        #endregion
    }
}
