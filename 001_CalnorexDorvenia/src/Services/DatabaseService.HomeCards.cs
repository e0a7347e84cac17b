/*
 * Reads and writes locally stored card data for the home page and for the 'My data' section. Read
 * methods load cards and their items from separate repositories and attach the matching items to
 * each card by card id. Write and purge methods work through the same repositories step by step,
 * log each deletion and report success as a single boolean. Every public method catches
 * exceptions, logs them, and returns null or false instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Calnorex.Dorvenia.Commons;
using Calnorex.Dorvenia.Commons.Enums;
using Calnorex.Dorvenia.Model.Entities;
using Calnorex.Dorvenia.Model.DTOs.Down;
using Calnorex.Dorvenia.Repositories.Interfaces;
using Calnorex.Dorvenia.Services.Interfaces;
using PageUpX.Core.Log;
using Xamarin.Essentials;

namespace Calnorex.Dorvenia.Services
{
	public partial class DatabaseService : IDatabaseService
	{
		#region Public methods

		/// <summary>
		/// Only home cards whose expiration date is still in the future are returned. Each card
		/// gets its own items, ordered by Position.
		/// </summary>
		public async Task<IEnumerable<HomeCardEntity>> GetHomeCards()
		{
			try
			{
				// Récupération des cartes
				IEnumerable<HomeCardEntity> cards = await _homeCardRepository.GetItemsAsync(x => x.ExpirationDate > DateTime.Now);
				// Récupération des items de cartes
				IEnumerable<CardItemEntity> items = await _cardItemRepository.GetItemsAsync();
				// Association des items triés dans les cartes 
				return cards?.Select(x =>
				{
					x.Items = items?.Where(item => item.CardId == x.Id).OrderBy(item => item.Position);
					return x;
				});
			}
			catch (Exception e)
			{
				_puxLogger.Error(ex: e);
				return null;
			}
		}

		/// <summary>
		/// Clears home-page rows, home cards, their items and quotations. Each flag starts true, so
		/// a table with nothing to delete counts as success.
		/// </summary>
		public async Task<bool> TruncateHomePage()
		{
			try
			{
				_puxLogger.Info("Suppression des données de l'accueil (truncate)...");

				bool isDeleted = true;
				bool isHomeDeleted = true;
				bool isCardDeleted = true;
				bool isCardItemDeleted = true;

				// Delete Homepage DB
				var homePageEntities = await _homePageRepository.GetItemsAsync();
				if (homePageEntities?.Any() is true)
				{
					isHomeDeleted = await _homePageRepository.DeleteItemsAsync(homePageEntities);
					_puxLogger.Info(isHomeDeleted ? $"Données Accueil supprimées : {homePageEntities.Count()}" : "Données non supprimées");
				}

				// Delete HomeCard DB
				var cardEntities = await _homeCardRepository.GetItemsAsync();
				if (cardEntities?.Any() is true)
				{
					isCardDeleted = await _homeCardRepository.DeleteItemsAsync(cardEntities);
					_puxLogger.Info(isCardDeleted ? $"Cartes Accueil supprimées : {cardEntities.Count()}" : "Données non supprimées");
				}

				// Delete HomeCardItem DB
				var cardItemEntities = await _cardItemRepository.GetItemsAsync(x => cardEntities.Select(card => card.Id).Contains(x.CardId));
				if (cardItemEntities?.Any() is true)
				{
					isCardItemDeleted = await _cardItemRepository.DeleteItemsAsync(cardItemEntities);
					_puxLogger.Info(isCardItemDeleted ? $"Cartes (items) Accueil supprimées : {cardItemEntities.Count()}" : "Données non supprimées");
				}

				var quotationEntities = await _quotationRepository.GetItemsAsync();
				if (quotationEntities?.Any() is true)
				{
					isDeleted = await _quotationRepository.DeleteItemsAsync(quotationEntities);
					_puxLogger.Info(isDeleted ? $"Cotations Accueil supprimées : {quotationEntities.Count()}" : "Données non supprimées");
				}

				// One failed step makes the whole result false, but the steps after it still run.
				return isDeleted && isHomeDeleted && isCardDeleted && isCardItemDeleted;
			}
			catch (Exception e)
			{
				_puxLogger.Error(ex: e);
				return false;
			}
		}

		/// <summary>
		/// Purges cards and home cards that are flagged ToDelete or have already expired, then
		/// deletes their items. A card is purged once its expiration date is strictly before now.
		/// </summary>
		private async Task<bool> DeleteObsoleteCards()
		{
			try
			{
				_puxLogger.Info("Suppression des cartes périmées et à supprimer...");
				bool isDeleted = true;
				bool isItemsDeleted = true;

				// Recherche des cartes à supprimer
				var cardEntities = await _cardRepository.GetItemsAsync(x => x.ToDelete || x.ExpirationDate < DateTime.Now);
				if (cardEntities?.Any() is true)
				{
					isDeleted = await _cardRepository.DeleteItemsAsync(cardEntities);
					_puxLogger.Info(isDeleted ? $"Cartes supprimées : {cardEntities.Count()}" : "Données non supprimées");
				}

				// Recherche des HomeCards à supprimer
				var homeCardEntities = await _homeCardRepository.GetItemsAsync(x => x.ToDelete || x.ExpirationDate < DateTime.Now);
				if (homeCardEntities?.Any() is true)
				{
					isDeleted = await _homeCardRepository.DeleteItemsAsync(homeCardEntities);
					_puxLogger.Info(isDeleted ? $"Cartes supprimées : {homeCardEntities.Count()}" : "Données non supprimées");
				}

				// Recherche des items à supprimer
				List<string> cardIds = new List<string>();
				if (cardEntities?.Any() is true) cardIds.AddRange(cardEntities.Select(x => x.Id));
				if (homeCardEntities?.Any() is true) cardIds.AddRange(homeCardEntities.Select(x => x.Id));

				if (cardIds?.Any() is true)
				{
					var cardItemEntities = await _cardItemRepository.GetItemsAsync(x => cardIds.Distinct().Contains(x.CardId));
					if (cardItemEntities?.Any() is true)
					{
						isItemsDeleted = await _cardItemRepository.DeleteItemsAsync(cardItemEntities);
						_puxLogger.Info(isItemsDeleted ? $"Cartes (items) supprimées : {cardItemEntities.Count()}" : "Données non supprimées");
					}
				}

				return isDeleted && isItemsDeleted;
			}
			catch (Exception e)
			{
				_puxLogger.Error(ex: e);
				return false;
			}
		}

		/// <summary>
		/// Returns the newest UpdatedAt among the stored 'My data' rows. It returns null when there
		/// are none or when reading fails.
		/// </summary>
		public async Task<DateTime?> GetMyDatasLastUpdateDate()
		{
			try
			{
				// Récupération des données 'Mes données'
				var entities = await _myDatasRepository.GetItemsAsync();
				if (entities?.Any() is true) return entities.Max(x => x.UpdatedAt);
				else return null;
			}
			catch (Exception e)
			{
				_puxLogger.Error(ex: e);
				return null;
			}
		}

		/// <summary>
		/// Steps run in a fixed order: optional truncate, save the 'My data' row, save cards, save
		/// items, then purge obsolete cards. It stops with false at the first failing step, and
		/// rows written before that step stay stored.
		/// </summary>
		public async Task<bool> SetMyDatas(MyDatasDownDto dto)
		{
			try
			{
				// Vérification de la présence des données 'Mes données'
				if (dto is null) return false;

				// Suppression des cartes existantes
				if (dto.DeleteAll && !await TruncateMyDatas()) return false;

				// Insertion ou mise à jour des données de 'Mes données'
				MyDatasEntity myDatas = new MyDatasEntity(dto);
				if (!await _myDatasRepository.InsertOrReplaceItemAsync(myDatas)) return false;

				// Insertion ou mise à jour des cartes de 'Mes données'
				if (dto.Cards?.Any() is true)
				{
					// This is a deferred projection. Count() and the item insert below enumerate
					// it again and build new entities each time.
					var cards = dto.Cards.Select(x => new CardEntity(x, x.Items?.Select(item => new CardItemEntity(x.Id, item))));

					if (!await _cardRepository.InsertOrReplaceItemsAsync(cards)) return false;
					_puxLogger.Info($"Cartes (Mes données) insérées ou mises à jour : {cards.Count()}");

					// Items are rebuilt from the card entities, so the lambda at the card
					// projection runs again; cards whose Items are null are skipped here.
					if (!await _cardItemRepository.InsertOrReplaceItemsAsync(cards.Where(x => x.Items != null).SelectMany(x => x.Items.Select(item => new CardItemEntity(x.Id, item))))) return false;
					_puxLogger.Info($"Cartes (Mes données) (items) insérées ou mises à jour : {cards.Where(x => x.Items != null).SelectMany(x => x.Items).Count()}");
				}

				// Suppression des cartes ayant l'indicateur à supprimer à true, ou périmées...
				if (!await DeleteObsoleteCards()) return false;

				return true;
			}
			catch (Exception e)
			{
				_puxLogger.Error(ex: e);
				return false;
			}
		}

		/// <summary>
		/// Returns non-MarketInfo cards that have not yet expired. Only items whose CompanyIds
		/// string equals the current company filter are attached, in repository order.
		/// </summary>
		public async Task<IEnumerable<CardEntity>> GetMyData()
		{
			try
			{
				// Récupération des Ids des Companies
				var selectedCompany = Preferences.Get(PreferencesKey.SelectedCompanyId, 0L);
				// A stored SelectedCompanyId of 0 falls back to the UserCompanyIds preference
				// string. Example: if the selected id is 42, only items whose CompanyIds is
				// exactly "42" match.
				var CompanyIds = selectedCompany == 0 ? Preferences.Get(PreferencesKey.UserCompanyIds, string.Empty) : selectedCompany.ToString();

				// Récupération des cartes
				IEnumerable<CardEntity> cards = await _cardRepository.GetItemsAsync(x => x.Type != CardTypeEnum.MarketInfo && x.ExpirationDate > DateTime.Now);
				// Récupération des items de cartes
				IEnumerable<CardItemEntity> items = await _cardItemRepository.GetItemsAsync(x => x.CompanyIds == CompanyIds);
				// Association des items dans les cartes 
				var test = cards?.Select(x =>
				{
					x.Items = items?.Where(item => item.CardId == x.Id);
					return x;
				});
				return test;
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
