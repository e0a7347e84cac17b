/*
 * Reads and writes locally stored cards and operation records through repositories. Each method
 * catches any exception, logs it and returns null or false instead. SetCards drives a card refresh
 * in three steps: it calls TruncateCards to clear every card and item of one type, inserts the
 * downloaded cards with their items, then calls DeleteObsoleteCards to drop cards flagged for
 * deletion or already expired. The market-info readers only consider cards of type MarketInfo with
 * UserId 0. The operation methods pair parent and child records by joining on their ids.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Calnorex.Dorvenia.Commons.Enums;
using Calnorex.Dorvenia.Helpers.Interfaces;
using Calnorex.Dorvenia.Model.DTOs.Down;
using Calnorex.Dorvenia.Model.EntityWrappers;
using Calnorex.Dorvenia.Model.Entities;
using Calnorex.Dorvenia.Repositories.Interfaces;
using Calnorex.Dorvenia.Services.Interfaces;
using PageUpX.Core.Log;

namespace Calnorex.Dorvenia.Services
{
    public partial class DatabaseService : IDatabaseService
    {
        /// <summary>
        /// Returns the latest UpdatedAt among parent records that have at least one child operation
        /// in the given harvest year, or null when either set is empty. For example, with parents A
        /// (updated 10:00) and B (12:00), and children only under A for that year, the result is
        /// 10:00.
        /// </summary>
        public async Task<DateTime?> GetOperationsLastUpdateDate(int harvestYear)
        {
            try
            {
                var entities = await _operationsRepository.GetItemsAsync();
                // Only the children are filtered by year; the unfiltered parents are narrowed by
                // the join below.
                var childEntities = await _operationRepository.GetItemsAsync(x => x.Recolte == harvestYear);
                if (entities?.Any() == true && childEntities?.Any() == true)
                {
                    // The join yields one row per matching child, so a parent repeats once per
                    // child, which leaves the Max unchanged.
                    var submittedEntitiesWithChildren = entities.Join(
                        childEntities, 
                        entity => entity.Id, 
                        childEntity => childEntity.OperationsId, 
                        (entity, childEntity) => entity);

                    if (submittedEntitiesWithChildren?.Any() == true)
                        return submittedEntitiesWithChildren.Max(x => x.UpdatedAt);
                }

                return null;
            }
            catch (Exception e)
            {
                _puxLogger.Error(null, e);
                return null;
            }
        }

        /// <summary>
        /// Builds the offer wrapper for one operation id from the operation, its detail, the user's
        /// action and offer-type references and the price targets. Returns the first
        /// operation/detail pair, or null when none match.
        /// </summary>
        public async Task<OfferGroupItemEntityWrapper> GetOperationToOfferWrapper(string operationId)
        {
            try
            {
                var operations = await _operationRepository.GetItemsAsync(x => x.Id == operationId);
                var details = await _operationDetailRepository.GetItemsAsync(x => x.Id == operationId);
                var actions = await _referenceRepository.GetItemsAsync(x => x.Type == ReferenceType.Action && x.UserId == _preferencesHelper.UserId);
                var types = await _referenceRepository.GetItemsAsync(x => x.Type == ReferenceType.Offre && x.UserId == _preferencesHelper.UserId);
                var objectifs = await _operationPriceRepository.GetItemsAsync(x => x.ContractDetailId == operationId);
                
                var result = operations.Join(
                        details, 
                        operation => operation.Id, 
                        detail => detail.OperationId, 
                        (operation, detail) => new OfferGroupItemEntityWrapper(
                            operation,
                            detail,
                            actions?.Where(action => detail.ActionIds?.Any() == true && detail.ActionIds.Contains(action.ReferenceId)),
                            objectifs?.Select(obj => obj.ConvertToOfferObjectif(obj == objectifs?.Last())),
                            types?.FirstOrDefault(type => type.ReferenceId == detail.IdType)?.ShortName))
                    .FirstOrDefault();

                return result;
            }
            catch (Exception e)
            {
                _puxLogger.Error(null, e);
                return null;
            }
        }

        /// <summary>
        /// Steps run in order: truncate, insert, then purge obsolete cards. Any failing step
        /// returns false, but the earlier steps stay applied. A null dto returns false before
        /// anything is deleted. A null Cards list still truncates and purges, so the type ends up
        /// empty.
        /// </summary>
        public async Task<bool> SetCards(CardTypeEnum type, CardsDownDto dto)
        {
            try
            {
                if (dto == null)
                    return false;

                var isCardTruncate = await TruncateCards(type);
                if (!isCardTruncate)
                    return false;

                if (dto.Cards != null)
                {
                    // Each item is tied to its parent card's Id, and every card receives the DTO's
                    // LastUpdate. The projection is deferred, so the Count in the log below
                    // enumerates it again.
                    var cards = dto.Cards.Select(x => new CardEntity(x, x.Items?.Select(item => new CardItemEntity(x.Id, item)), dto.LastUpdate));
                    var cardsResult = await _cardRepository.InsertOrReplaceItemsAsync(cards);
                    if (!cardsResult)
                        return false;

                    _puxLogger.Info($"Cartes ({type}) insérées ou mises à jour : {cards.Count()}");
                }

                var result = await DeleteObsoleteCards(type);
                if (!result)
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
        /// Deletes every card of the given type and then their items. Both flags start true, so
        /// finding nothing to delete counts as success. The result is false if either deletion
        /// reports failure.
        /// </summary>
        public async Task<bool> TruncateCards(CardTypeEnum type)
        {
            try
            {
                _puxLogger.Info($"Suppression des cartes de type {type} (truncate)...");

                var isCardDeleted = true;
                var isCardItemDeleted = true;
                var cardEntities = await _cardRepository.GetItemsBaseAsync(x => x.Type == type);
                if (cardEntities?.Any() == true)
                {
                    isCardDeleted = await _cardRepository.DeleteItemsAsync(cardEntities);
                    _puxLogger.Info(isCardDeleted ? $"Cartes supprimées : {cardEntities.Count()}" : "Données non supprimées");
                }
                
                // Items are matched against the ids of the cards fetched above. That list is held
                // in memory, so it is still usable after those cards have been deleted.
                var cardItemEntities = await _cardItemRepository.GetItemsAsync(x => cardEntities.Select(card => card.Id).Contains(x.CardId));
                if (cardItemEntities?.Any() == true)
                {
                    isCardItemDeleted = await _cardItemRepository.DeleteItemsAsync(cardItemEntities);
                    _puxLogger.Info(isCardItemDeleted ? $"Cartes (items) supprimées : {cardItemEntities.Count()}" : "Données non supprimées");
                }

                return isCardDeleted && isCardItemDeleted;
            }
            catch (Exception e)
            {
                _puxLogger.Error(null, e);
                return false;
            }
        }

        /// <summary>
        /// Removes cards of the given type that are flagged ToDelete or whose ExpirationDate is
        /// earlier than the current local time, then removes their items.
        /// </summary>
        private async Task<bool> DeleteObsoleteCards(CardTypeEnum type)
        {
            try
            {
                _puxLogger.Info("Suppression des cartes périmées et à supprimer...");

                var isDeleted = true;
                var isItemsDeleted = true;
                var cardEntities = await _cardRepository.GetItemsBaseAsync(x => x.Type == type && (x.ToDelete || x.ExpirationDate < DateTime.Now));
                if (cardEntities?.Any() == true)
                {
                    isDeleted = await _cardRepository.DeleteItemsAsync(cardEntities);
                    _puxLogger.Info(isDeleted ? $"Cartes de type {type} supprimées : {cardEntities.Count()}" : "Données non supprimées");
                }

                // Items are searched only when at least one such card was found. Distinct removes
                // repeated card ids before the Contains filter.
                if (cardEntities?.Select(x => x.Id).Any() == true)
                {
                    var cardItemEntities = await _cardItemRepository.GetItemsAsync(
                        x => cardEntities.Select(card => card.Id)
                            .Distinct()
                            .Contains(x.CardId));
                    if (cardItemEntities?.Any() == true)
                    {
                        isItemsDeleted = await _cardItemRepository.DeleteItemsAsync(cardItemEntities);
                        _puxLogger.Info(isItemsDeleted ? $"Cartes (items) supprimées : {cardItemEntities.Count()}" : "Données non supprimées");
                    }
                }

                return isDeleted && isItemsDeleted;
            }
            catch (Exception e)
            {
                _puxLogger.Error(null, e);
                return false;
            }
        }

        /// <summary>
        /// True when any MarketInfo card with UserId 0 is stored, whether or not it has expired.
        /// </summary>
        public async Task<bool> IsMarketInfosAvailable()
        {
            try
            {
                var entities = await _cardRepository.GetItemsBaseAsync(x => x.Type == CardTypeEnum.MarketInfo && x.UserId == 0);
                return entities?.Any() == true;
            }
            catch (Exception e)
            {
                _puxLogger.Error(null, e);
                return false;
            }
        }

        /// <summary>
        /// Returns the newest UpdatedAt across those same cards, or null when there are none.
        /// </summary>
        public async Task<DateTime?> GetMarketInfosLastUpdateDate()
        {
            try
            {
                var entities = await _cardRepository.GetItemsBaseAsync(x => x.Type == CardTypeEnum.MarketInfo && x.UserId == 0);
                if (entities?.Any() == true)
                    return entities.Max(x => x.UpdatedAt);

                return null;
            }
            catch (Exception e)
            {
                _puxLogger.Error(null, e);
                return null;
            }
        }

        /// <summary>
        /// Returns the unexpired MarketInfo cards with UserId 0, each carrying its own items. All
        /// card items are loaded once and matched to cards in memory by CardId.
        /// </summary>
        public async Task<IEnumerable<CardEntity>> GetMarketInfosCards()
        {
            try
            {
                var cards = await _cardRepository.GetItemsBaseAsync(x => x.Type == CardTypeEnum.MarketInfo && x.UserId == 0 && x.ExpirationDate > DateTime.Now);
                var items = await _cardItemRepository.GetItemsAsync();
                // The Select is deferred, so each card's Items are assigned when the caller
                // enumerates the result, and again on every further enumeration.
                return cards?.Select(x =>
                {
                    x.Items = items?.Where(item => item.CardId == x.Id);
                    return x;
                });
            }
            catch (Exception e)
            {
                _puxLogger.Error(null, e);
                return null;
            }
        }
    }
}
