/*
 * Stores and removes an offer's detail records and the child rows linked to them. SetOfferDetails
 * builds a details entity from the DTO and upserts it. It then clears the offer's existing prices
 * and form elements and inserts new prices, form elements and each element's items in that order.
 * The delete helpers remove offer, group and item entities by their element type, expired offer
 * objectives, and details rows together with their children. Each repository field is cast to its
 * generic IPuxRepository form, and errors are logged and reported as false rather than thrown.
 */
using Calnorex.Dorvenia.Model.DTOs.Down;
using Calnorex.Dorvenia.Model.Entities;
using Calnorex.Dorvenia.Repositories.Interfaces;
using Calnorex.Dorvenia.Services.Interfaces;
using Newtonsoft.Json;
using PageUpX.Core.Log;
using PageUpX.DataAccess;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Calnorex.Dorvenia.Services
{
    public partial class DatabaseService : IDatabaseService
    {
        /// <summary>
        /// Picks the repository from the runtime element type of the collection. Null, empty or any
        /// other element type matches no case and returns the initial true.
        /// </summary>
        private async Task<bool> DeleteOffers(IEnumerable<object> enumerable)
        {
            var isDeleted = true;

            switch (enumerable)
            {
                case IEnumerable<CultureOfferEntity> offers when offers?.Any() ?? false:
                    // Duplicates are dropped by Id before deleting and counting, so entries with
                    // ids A, A and B send two rows and the log reports 2.
                    offers = offers.DistinctBy(x => x.Id);
                    isDeleted = await (_cultureOfferRepository as IPuxRepository<CultureOfferEntity, CultureOfferEntity, string>).DeleteItemsAsync(offers);
                    if (isDeleted)
                        _puxLogger.Info($"Offres supprimées : {offers.Count()}");
                    else
                    {
                        _puxLogger.Error("Données non supprimées");
                        // The rejected rows are serialized into the error log so the failed batch
                        // can be identified.
                        _puxLogger.Error(JsonConvert.SerializeObject(offers));
                    }

                    break;
                case IEnumerable<CultureOfferGroupEntity> groups when groups?.Any() ?? false:
                    groups = groups.DistinctBy(x => x.Id);
                    isDeleted = await (_cultureOfferGroupRepository as IPuxRepository<CultureOfferGroupEntity, CultureOfferGroupEntity, string>).DeleteItemsAsync(groups);
                    if (isDeleted)
                        _puxLogger.Info($"Groupes supprimés : {groups.Count()}");
                    else
                    {
                        _puxLogger.Error("Données non supprimées");
                        _puxLogger.Error(JsonConvert.SerializeObject(groups));
                    }

                    break;
                case IEnumerable<CultureOfferItemEntity> items when items?.Any() ?? false:
                    items = items.DistinctBy(x => x.Id);
                    isDeleted = await (_cultureOfferItemRepository as IPuxRepository<CultureOfferItemEntity, CultureOfferItemEntity, string>).DeleteItemsAsync(items);
                    if (isDeleted)
                        _puxLogger.Info($"Items supprimés : {items.Count()}");
                    else
                    {
                        _puxLogger.Error("Données non supprimées");
                        _puxLogger.Error(JsonConvert.SerializeObject(items));
                    }

                    break;
            }

            return isDeleted;
        }

        private async Task DeleteObsoleteOfferObjectifs()
        {
            try
            {
                // Only objectives with an expiration date strictly earlier than the local current
                // time are selected; a null expiration date never matches.
                var entities = await (_offerObjectifRepository as IPuxRepository<OfferObjectifEntity, OfferObjectifEntity, string>).GetItemsAsync(x => (x.ExpirationDate.HasValue && x.ExpirationDate.Value < DateTime.Now));

                if (entities?.Any() ?? false)
                {
                    var isDeleted = await (_offerObjectifRepository as IPuxRepository<OfferObjectifEntity, OfferObjectifEntity, string>).DeleteItemsAsync(entities);

                    if (isDeleted)
                        _puxLogger.Info(isDeleted ? $"Objectifs offre supprimés : {entities.Count()}" : $"Objectifs offre non supprimés");
                }
            }
            catch (Exception e)
            {
                // The exception is logged and swallowed, so the caller carries on as if nothing
                // was deleted.
                _puxLogger.Error(null, e);
            }
        }

        #region Offer Details

        /// <summary>
        /// Returns false for a null DTO or on any exception. Otherwise it returns the AND of four
        /// flags, and a skipped step leaves its flag true. With no prices and no form elements, the
        /// result equals the details upsert result. Children are only rewritten after the details
        /// upsert succeeds.
        /// </summary>
        public async Task<bool> SetOfferDetails(OfferDetailsDownDto dto)
        {
            try
            {
                var isDetailsInserted = true;
                var isOfferPriceInserted = true;
                var isFormElementsInserted = true;
                var isFormElementItemsInserted = true;

                if (dto == null) return false;

                // The entity's CalnorexId is the key used to clear and re-link the child rows
                // below.
                var details = new OfferDetailsEntity(dto);
                isDetailsInserted = await (_offerDetailsRepository as IPuxRepository<OfferDetailsEntity, OfferDetailsEntity, string>).InsertOrReplaceItemAsync(details);
                _puxLogger.Info($"Détails offre insérés ou mis à jour : 1");

                // Ensuite, il faut supprimer les éventuels anciens prix de l'offre, puis ajouter les nouveaux
                if (isDetailsInserted)
                {
                    // Il faut supprimer les anciens prix et formulaires qui ont peut-être changés
                    await DeleteExistingPriceAndFormElements(details.CalnorexId);

                    var prices = dto.Prices;
                    // A null price list is logged as 0 and skips the insert.
                    _puxLogger.Info($"Détails offre (prix) à insérer : {prices?.Count() ?? 0}");

                    if (prices?.Any() ?? false)
                    {
                        // Each price DTO is wrapped in an entity that carries the offer id, so the
                        // whole batch is inserted in one call.
                        isOfferPriceInserted = await (_offerPriceRepository as IPuxRepository<OfferPriceEntity, OfferPriceEntity, string>).InsertItemsAsync(prices.Select(x => new OfferPriceEntity(dto.CalnorexId, x)));

                        if (isOfferPriceInserted)
                            _puxLogger.Info("Détails offre (prix) insérés");
                    }

                    // Il y a peut-être aussi des formulaires à remplir lorsqu'on réserve l'offre
                    var formElements = dto.FormElements;
                    _puxLogger.Info($"Détails offre (éléments de formulaire) à insérer : {formElements?.Count() ?? 0}");

                    if (formElements?.Any() ?? false)
                    {
                        // Each element entity carries the offer id and its own items, which are
                        // inserted after the elements.
                        var elementEntities = formElements.Select(x => new OfferFormElementEntity(details.CalnorexId, x, x.Items));
                        isFormElementsInserted = await (_formElementRepository as IPuxRepository<OfferFormElementEntity, OfferFormElementEntity, string>).InsertItemsAsync(elementEntities);

                        if (isFormElementsInserted)
                        {
                            _puxLogger.Info("Détails offre (éléments de formulaire) insérés");

                            // Items are only inserted when the element batch succeeded and at
                            // least one element has items. Elements with null or empty Items
                            // contribute nothing.
                            if (elementEntities.Any(x => x.Items?.Any() ?? false))
                            {
                                _puxLogger.Info($"Détails offre (items d'éléments de formulaire) à insérer : {elementEntities.Where(x => x.Items?.Any() ?? false).SelectMany(x => x.Items)?.Count()}");
                                // Each item entity is linked to its parent through the element
                                // entity's Id, and all elements' items are flattened into one
                                // batch.
                                isFormElementItemsInserted = await (_formElementItemRepository as IPuxRepository<OfferFormElementItemEntity, OfferFormElementItemEntity, string>).InsertItemsAsync(elementEntities
                                    .Where(x => x.Items?.Any() ?? false)
                                    .SelectMany(x => x.Items.Select(item => new OfferFormElementItemEntity(x.Id, item))));

                                if (isFormElementItemsInserted)
                                    _puxLogger.Info("Détails offre (items d'éléments de formulaire) insérés");
                            }
                        }
                    }
                }

                return isDetailsInserted && isOfferPriceInserted && isFormElementsInserted && isFormElementItemsInserted;
            }
            catch (Exception e)
            {
                _puxLogger.Error(null, e);
                return false;
            }
        }

        /// <summary>
        /// Returns true when at least one details row exists for the offer id. A query error is
        /// logged and also yields false, the same as "not available".
        /// </summary>
        public async Task<bool> IsOfferDetailsAvailable(long offerId)
        {
            try
            {
                var entities = await (_offerDetailsRepository as IPuxRepository<OfferDetailsEntity, OfferDetailsEntity, string>).GetItemsAsync(x => x.CalnorexId == offerId);
                return entities?.Any() ?? false;
            }
            catch (Exception e)
            {
                _puxLogger.Error(null, e);
                return false;
            }
        }

        /// <summary>
        /// Each distinct id is handled in turn, so ids 5, 5 and 7 cause two single-offer deletions.
        /// A null or empty input does nothing and returns true.
        /// </summary>
        private async Task<bool> DeleteOfferDetails(IEnumerable<long> offerIds)
        {
            try
            {
                var isDeleted = true;

                if (offerIds?.Any() ?? false)
                {
                    foreach (var id in offerIds.Distinct())
                    {
                        await DeleteOfferDetails(id);
                    }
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
        /// Prices and form elements are removed before the details rows. The &amp;= makes any
        /// failed step turn the result false, yet the details delete still runs after a failed
        /// child delete. An offer with no details row returns true without touching anything.
        /// </summary>
        private async Task<bool> DeleteOfferDetails(long offerId)
        {
            try
            {
                var isDeleted = true;

                var entities = await (_offerDetailsRepository as IPuxRepository<OfferDetailsEntity, OfferDetailsEntity, string>).GetItemsAsync(x => x.CalnorexId == offerId);

                if (entities?.Any() ?? false)
                {
                    // The child rows are keyed by the offer id, so they can be removed before the
                    // details rows that share it.
                    isDeleted &= await DeleteExistingPriceAndFormElements(offerId);
                    isDeleted &= await (_offerDetailsRepository as IPuxRepository<OfferDetailsEntity, OfferDetailsEntity, string>).DeleteItemsAsync(entities);

                    if (isDeleted)
                        _puxLogger.Info("Détails offre supprimé");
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
    }
}
