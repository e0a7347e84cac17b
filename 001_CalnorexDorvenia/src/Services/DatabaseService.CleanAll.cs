/*
 * Manages the app's local cache for the current user. It can drop every cached table, report
 * whether any cached data exists, replace the stored permissions, and read or delete
 * notifications. Permission and notification queries are scoped by the user id and company ids
 * held in _preferencesHelper, so those values must be set before these methods are called. Most
 * methods catch exceptions, log them and return false or null; CleanAll lets any failure
 * propagate.
 */
using Newtonsoft.Json;
using PageUpX.DataAccess;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Calnorex.Dorvenia.Model.DTOs.Down;
using Calnorex.Dorvenia.Model.Entities;
using Calnorex.Dorvenia.Services.Interfaces;

namespace Calnorex.Dorvenia.Services
{
	public partial class DatabaseService : IDatabaseService
	{
		#region Public methods

		/// <summary>
		/// Drops each table in a fixed sequence, awaiting every drop before starting the next, with
		/// a log line before each group. There is no try/catch, so a failing drop aborts the
		/// remaining ones and the exception reaches the caller. True is returned only after every
		/// drop has completed.
		/// </summary>
		public async Task<bool> CleanAll()
		{
			_puxLogger.Info("Suppression des tables utilisateurs, permissions et notifications...");
			await _userRepository.DropAsync();
			await _permissionRepository.DropAsync();
			await _notificationRepository.DropAsync();

			_puxLogger.Info("Suppression des tables référentiels...");
			await _referencesRepository.DropAsync();
			await _referenceRepository.DropAsync();
			await _referenceAgriRepository.DropAsync();
			await _referenceAgriParcelleRepository.DropAsync();
			await _referenceProductRepository.DropAsync();
			await _referencesQuotationRepository.DropAsync();
			await _referenceQuotationRepository.DropAsync();

			_puxLogger.Info("Suppression des tables Mes données...");
			await _myDatasRepository.DropAsync();

			_puxLogger.Info("Suppression des tables cartes...");
			await _homeCardRepository.DropAsync();
			await _cardRepository.DropAsync();
			await _cardItemRepository.DropAsync();
			await _summaryCardRepository.DropAsync();

			_puxLogger.Info("Suppression des tables sociétés, sites et contacts...");
			await _companyRepository.DropAsync();
			await _siteRepository.DropAsync();
			await _contactRepository.DropAsync();

			_puxLogger.Info("Suppression des tables Accueil et cotation accueil...");
			await _homePageRepository.DropAsync();
			await _quotationRepository.DropAsync();
			await _quotationsRepository.DropAsync();

			_puxLogger.Info("Suppression des tables cotations liste et détail...");
			await _quotationsDetailRepository.DropAsync();
			await _quotationDetailRepository.DropAsync();
			await _quotationDetailHistoryRepository.DropAsync();

			_puxLogger.Info("Suppression des tables offres..");
			await _offersRepository.DropAsync();
			await _cultureOfferRepository.DropAsync();
			await _cultureOfferGroupRepository.DropAsync();
			await _cultureOfferItemRepository.DropAsync();

			_puxLogger.Info("Suppression des détails offre..");
			await _offerDetailsRepository.DropAsync();
			await _offerObjectifRepository.DropAsync();
			await _offerPriceRepository.DropAsync();
			await _formElementRepository.DropAsync();
			await _formElementItemRepository.DropAsync();
			await _pricesRepository.DropAsync();

			_puxLogger.Info("Suppression des marges..");
			await _margeRepository.DropAsync();

			_puxLogger.Info("Suppression des feuilles de prix..");
			await _pricesRepository.DropAsync();

			_puxLogger.Info("Suppression des tables livraisons..");
			await _agriDeliveryRepository.DropAsync();
			await _tcDeliveryRepository.DropAsync();

			_puxLogger.Info("Suppression des tables contrats...");
			await _contractsRepository.DropAsync();
			await _contractRepository.DropAsync();
			await _contractDetailRepository.DropAsync();
			await _contractPriceObjectRepository.DropAsync();

			_puxLogger.Info("Suppression des tables opérations à terme...");
			await _operationRepository.DropAsync();
			await _operationsRepository.DropAsync();
			await _operationDetailRepository.DropAsync();
			await _operationPriceRepository.DropAsync();

			_puxLogger.Info("Suppression des tables cérétrace...");
			await _ceretraceRepository.DropAsync();
			await _ceretraceFormElementRepository.DropAsync();
			await _ceretraceFormElementItemRepository.DropAsync();
			await _ceretraceFormChildAssociationRepository.DropAsync();

			_puxLogger.Info("Suppression des tables fichiers et images...");
			await _fileRepository.DropAsync();
			await _imageRepository.DropAsync();

			_puxLogger.Info("Suppression des tables effectuées avec succès...");

			return true;
		}

		public async Task<bool> IsFolderAvailable()
		{
			// Starts from the agri deliveries date, then ORs in the other four, so the result is
			// true as soon as any one of the five cached last-update dates has a value.
			bool isAvailable;

			// The year-scoped lookups receive the local clock's current year, taken separately at
			// each call.
			var deliveriesAgriCachedDate = await GetDeliveriesAgriLastUpdateDate(DateTime.Now.Year);
			isAvailable = deliveriesAgriCachedDate.HasValue;

			var homePageCachedDate = await GetHomePageLastUpdateDate();
			isAvailable |= homePageCachedDate.HasValue;

			var myDatasCachedDate = await GetMyDatasLastUpdateDate();
			isAvailable |= myDatasCachedDate.HasValue;

			var offersCachedDate = await GetOffersLastUpdateDate(DateTime.Now.Year);
			isAvailable |= offersCachedDate.HasValue;

			var summaryDeliveriesCachedDate = await GetSummaryDeliveriesLastUpdateDate(DateTime.Now.Year);
			isAvailable |= summaryDeliveriesCachedDate.HasValue;
			return isAvailable;
		}

		/// <summary>
		/// Replaces the stored permissions for the current user and company ids with those in the
		/// DTO. A null DTO, or null or empty Permissions, returns false and leaves stored rows
		/// untouched. Any exception is logged and also returns false.
		/// </summary>
		public async Task<bool> SetUserPermissions(RoleIdentificationDownDto dto)
		{
			try
			{
				if (dto?.Permissions?.Any() == true)
				{
					// Existing rows must match both the user id and the company ids exactly; rows
					// stored under other company ids are kept.
					var sourceEntities =
						await _permissionRepository.GetItemsAsync(x => x.UserId == _preferencesHelper.UserId &&
																	   x.CompanyIds == _preferencesHelper
																		   .UserCompanyIds);
					if (sourceEntities != null && sourceEntities.Any())
					{
						// Old rows are deleted before the insert, so a code absent from the new
						// list does not survive.
						await _permissionRepository.DeleteItemsAsync(sourceEntities);
					}

					// Each DTO becomes an entity stamped with the current user id and company ids,
					// the same mapping ToPermission performs.
					await _permissionRepository.InsertOrReplaceItemsAsync(dto.Permissions.Select(x =>
						new PermissionEntity(_preferencesHelper.UserId, x.Code, x.AccessLevel,
							_preferencesHelper.UserCompanyIds)));

					await SetMissingPermissions();

					return true;
				}

				return false;
			}
			catch (Exception e)
			{
				_puxLogger.Error(null, e);
				return false;
			}
		}

		/// <summary>
		/// Returns null rather than an empty sequence when there are no notifications or a read
		/// fails, so callers must check for null.
		/// </summary>
		public async Task<IEnumerable<NotificationEntity>> GetNotifications()
		{
			try
			{
				var entities =
					await _notificationRepository.GetItemsAsync(x => x.UserId == _preferencesHelper.UserId);
				// On garde seulement un élément unique par type et année de récolte
				if (entities?.Any() == true)
					return entities.DistinctBy(x => $"{x.Type}_{x.HarvestYear}");
				return null;
			}
			catch (Exception e)
			{
				_puxLogger.Error(null, e);
				return null;
			}
		}

		/// <summary>
		/// Deletes the current user's notifications of the given type, with errors only logged. The
		/// year filter applies only when at least one entity has that year. Example: with
		/// harvestYear 2023 and stored years 2022 and 2024 only, no filtering happens, and both
		/// rows are deleted.
		/// </summary>
		public async Task DeleteNotification(string type, int? harvestYear)
		{
			try
			{
				var entities = await _notificationRepository.GetItemsAsync(x =>
					x.UserId == _preferencesHelper.UserId && x.Type == type);
				if (harvestYear.HasValue && entities?.Any(x => x.HarvestYear == harvestYear) == true)
					entities = entities.Where(x => x.HarvestYear == harvestYear);
				if (entities?.Any() == true)
					await _notificationRepository.DeleteItemsAsync(entities);
			}
			catch (Exception e)
			{
				_puxLogger.Error(null, e);
			}
		}

		#endregion Public methods

		#region Private methods

		/// <summary>
		/// Builds a permission entity for the current user id and company ids from one DTO's code
		/// and access level.
		/// </summary>
		private PermissionEntity ToPermission(PermissionDownDto x) => new PermissionEntity(_preferencesHelper.UserId,
			x.Code, x.AccessLevel, _preferencesHelper.UserCompanyIds);

		#endregion Private methods
	}
}
