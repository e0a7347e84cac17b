/*
 * Saves a downloaded home page payload into local storage through a fixed sequence of repository
 * writes. The sequence is: an optional full wipe, the home page record, carousel cards and their
 * items, obsolete-card cleanup, quotations with their closing date, obsolete-quotation cleanup,
 * then generic cards. Each step is awaited in turn, and the first one that reports failure ends
 * the run with false. Exceptions are logged and also turned into false.
 */
#pragma warning disable IDE1006 // Naming Styles

using Calnorex.Dorvenia.Model.DTOs.Down;
using Calnorex.Dorvenia.Model.Entities;
using Calnorex.Dorvenia.Model.Entities.Interfaces;
using Calnorex.Dorvenia.Model.EntityWrappers;
using Calnorex.Dorvenia.ViewModels;
using PageUpX.DataAccess;
using PageUpX.DataAccess.Extensions;
using PageUpX.DataAccess.SQLite;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading.Tasks;

namespace Calnorex.Dorvenia.Services
{
    public partial class DatabaseService : Interfaces.IDatabaseService
    {
        #region Alimentation

        #region Accueil

        /// <summary>
        /// Returns true only when every step that ran succeeded. When it returns false partway
        /// through, writes made by earlier steps stay in place, because nothing here undoes them.
        /// </summary>
        public async Task<bool> SetHomePage(HomePageDownDto dto)
        {
            try
            {
                if (dto == null)
                {
                    return false;
                }

                // The wipe runs before any insert, so a full refresh starts from empty tables. If
                // the wipe fails, nothing new is written.
                if (dto.DeleteAll)
                {
                    var deleteAll = await TruncateHomePage();
                    if (!deleteAll)
                    {
                        return false;
                    }
                }

                // The home page record needs both parts. For example, a payload with cards but no
                // quotations skips this record but still stores the cards below.
                if (dto.Carousel?.Cards?.Any() == true && dto.Quotations?.Quotations?.Any() == true)
                {
                    var entity = new HomePageEntity(dto, dto.Quotations.DateCloture);
                    var saveHomePageDate = await _homePageRepository.InsertOrReplaceItemAsync(entity).ConfigureAwait(true);
                    if (!saveHomePageDate)
                    {
                        return false;
                    }
                }

                if (dto.Carousel?.Cards?.Any() == true)
                {
                    // This is a deferred query. Each enumeration (the insert, each Count, and the
                    // item selection) builds fresh entities from the payload.
                    IEnumerable<HomeCardEntity> cards = dto.Carousel.Cards?.Select(x => new HomeCardEntity(x, x.Items?.Select(item => new CardItemEntity(x.Id, item))));
                    var saveHomeCardSuccess = await _homeCardRepository.InsertOrReplaceItemsAsync(cards);
                    if (!saveHomeCardSuccess)
                    {
                        return false;
                    }
                    _puxLogger.Info($"Cartes (Accueil) insérées ou mises à jour : {cards.Count()}");

                    // Items are saved separately from their cards, each tagged with its parent
                    // card Id. Cards without items add nothing here.
                    var saveHomeCardItemSuccess = await _cardItemRepository.InsertOrReplaceItemsAsync(cards.Where(x => x.Items != null).SelectMany(x => x.Items.Select(item => new CardItemEntity(x.Id, item))));
                    if (!saveHomeCardItemSuccess)
                    {
                        return false;
                    }
                    _puxLogger.Info($"Cartes (Accueil) (items) insérées ou mises à jour : {cards.Where(x => x.Items != null).SelectMany(x => x.Items).Count()}");
                }

                // Cleanup runs even when the payload carried no cards.
                var deleteObsoleteCardsSuccess = await DeleteObsoleteCards();
                if (!deleteObsoleteCardsSuccess)
                {
                    return false;
                }

                if (dto.Quotations?.Quotations?.Any() == true)
                {
                    IEnumerable<QuotationEntity> quotations = dto.Quotations.Quotations?.Select(x => new QuotationEntity(x));
                    var saveQuotationsSuccess = await _quotationRepository.InsertOrReplaceItemsAsync(quotations);
                    if (!saveQuotationsSuccess)
                    {
                        return false;
                    }
                    _puxLogger.Info($"Cotations (Accueil) insérées ou mises à jour : {quotations.Count()}");

                    // This table holds a single row, so it is emptied before the new closing date
                    // is stored.
                    await _quotationsRepository.DropAsync(true);
                    await _quotationsRepository.InsertItemAsync(new QuotationsEntity
                    {
                        DiffTime = dto.Quotations.DateCloture
                    });
                }

                // Like the card cleanup, this runs whether or not quotations were sent.
                var deleteObsoleteQuotationsSuccess = await DeleteObsoleteQuotations();
                if (!deleteObsoleteQuotationsSuccess)
                {
                    return false;
                }

                if (dto.Generic?.GenericCards?.Any() == true)
                {
                    // Generic cards are replaced as a whole set, and every new card carries the
                    // section's shared title. Without a non-empty list, the existing generic cards
                    // are left untouched.
                    await DeleteGenericCards();
                    var items = dto.Generic.GenericCards.Select(x => new CardHomeGenericEntity(dto.Generic.Title, x));
                    var saveItemsSuccess = await _cardHomeGenericRepository.InsertOrReplaceItemsAsync(items);
                    if (!saveItemsSuccess)
                    {
                        return false;
                    }
                    _puxLogger.Info($"Cartes génériques (Accueil) insérées ou mises à jour : {items.Count()}");
                }

                return true;
            }
            catch (Exception ex)
            {
                // The exception is only logged here and is not rethrown. Callers see the same
                // false as for a failed step.
                _puxLogger.Error(ex: ex);
                return false;
            }
        }
        #endregion

        #endregion
    }
}
