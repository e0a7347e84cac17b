/*
 * Downloads offers and contracts from the remote API page by page and writes each page to the
 * local database. Each loader first checks a permission and returns quietly if it is denied. It
 * then reads the last stored update date for the harvest year, or uses none on pull-to-refresh so
 * that everything is fetched again, and passes that date to the request service. Paging goes on
 * while a page is non-empty and holds at least the server's limit. A failed API result stops the
 * loop, and any exception is logged and shown to the user as a toast.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading.Tasks;
using Calnorex.Dorvenia.Commons;
using Calnorex.Dorvenia.Commons.Enums;
using Calnorex.Dorvenia.Model;
using Calnorex.Dorvenia.Model.BusinessModel;
using Calnorex.Dorvenia.Model.DTOs;
using Calnorex.Dorvenia.Model.DTOs.Down;
using Calnorex.Dorvenia.Model.DTOs.Up;
using Calnorex.Dorvenia.Services.Interfaces;
using Microsoft.AppCenter.Analytics;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Calnorex.Dorvenia.Services
{
	public partial class SyncService : ISyncService
	{
		/// <summary>
		/// A null harvestYear falls back to the preferences' selected default harvest year, which
		/// is read again at each use.
		/// </summary>
		public async Task LoadOffers(int? harvestYear = null, bool isPullToRefresh = false)
		{
			if (!await IsPermissionAllowed(PermissionCode.OfferList))
				return;

			try
			{
				DateTime? lastUpdateDate;
				if (isPullToRefresh)
					lastUpdateDate = null;
				else
					lastUpdateDate = await DatabaseService.GetOffersLastUpdateDate(harvestYear ?? _preferencesHelper.SelectedDefaultHarvestYear);


				DateTime? lastOffersDownUpdate = lastUpdateDate;
				int page = 1;
				bool needToGetNext = true;

				while (needToGetNext)
				{
					// Resetting the flag first means any page that does not set it again, such as
					// one with a null Result, ends the loop.
					needToGetNext = false;
					SetBusyMessage($"Chargement des offres ({page})...");

					var offersResult = await _requestService.GetOffers(lastOffersDownUpdate, page, harvestYear ?? _preferencesHelper.SelectedDefaultHarvestYear);
					// A failed check ends paging, but this method does not undo pages already
					// written by SetOffers.
					if (!CheckForApiResult(offersResult?.ApiResult, "Une erreur est survenue lors de la récupération des offres"))
						break;

					if (offersResult?.Result != null)
					{
						await DatabaseService.SetOffers(offersResult.Result);

						// With Limit 50, a page of 50 cultures leads to page 2 and a page of 12
						// stops the loop. An empty or null list always stops it, even when Limit
						// is 0.
						needToGetNext = offersResult.Result.Cultures?.Any() == true &&
						                offersResult.Result.Limit <= offersResult.Result.Cultures.Count();
					}

					page++;
				}
				lastOffersDownUpdate = null;
			}
			catch (Exception e)
			{
				// This also catches failures from the database writes inside the loop, not only
				// from the request.
				LoggerService.Error(null, e);
				SendToast("Une erreur est survenue lors de la récupération des offres");
			}
		}

		/// <summary>
		/// Follows the same flow as LoadOffers, but under the ContractList permission, using the
		/// contracts' last-update date and counting Contracts.
		/// </summary>
		public async Task LoadContracts(int? harvestYear = null, bool isPullToRefresh = false)
		{
			if (!await IsPermissionAllowed(PermissionCode.ContractList))
				return;
			try
			{
				DateTime? lastUpdateDate;
				if (isPullToRefresh)
					lastUpdateDate = null;
				else
					lastUpdateDate = await DatabaseService.GetContractsLastUpdate(harvestYear ?? _preferencesHelper.SelectedDefaultHarvestYear);

				DateTime? lastContractsDownUpdate = lastUpdateDate;
				int page = 1;
				bool needToGetNext = true;

				while (needToGetNext)
				{
					needToGetNext = false;
					SetBusyMessage($"Chargement des contrats ({page})...");

					// Unlike GetOffers, this call takes the harvest year as its first argument.
					var contractsResult = await _requestService.GetContracts(harvestYear ?? _preferencesHelper.SelectedDefaultHarvestYear, lastContractsDownUpdate, page);
					if (!CheckForApiResult(contractsResult?.ApiResult, "Une erreur est survenue lors de la récupération des contrats"))
						break;

					if (contractsResult?.Result != null)
					{
						await DatabaseService.SetContracts(contractsResult.Result);

						needToGetNext = contractsResult.Result.Contracts?.Any() == true && contractsResult.Result.Limit <= contractsResult.Result.Contracts.Count();
					}

					page++;

				}
				lastContractsDownUpdate = null;
			}
			catch (Exception e)
			{
				LoggerService.Error(null, e);
				SendToast("Une erreur est survenue lors de la récupération des contrats");
			}
		}

		/// <summary>
		/// GetContractsTC receives only the date and page, so here the harvest year only selects
		/// which stored last-update date is read. Results are written through the same SetContracts
		/// as LoadContracts.
		/// </summary>
		public async Task LoadContractsTC(int? harvestYear = null, bool isPullToRefresh = false)
		{
			if (!await IsPermissionAllowed(PermissionCode.ContractList))
				return;
			try
			{
				DateTime? lastUpdateDate;
				if (isPullToRefresh)
					lastUpdateDate = null;
				else
					lastUpdateDate = await DatabaseService.GetContractsLastUpdate(harvestYear ?? _preferencesHelper.SelectedDefaultHarvestYear);

				DateTime? lastContractsDownUpdate = lastUpdateDate;
				int page = 1;
				bool needToGetNext = true;

				while (needToGetNext)
				{
					needToGetNext = false;
					SetBusyMessage($"Chargement des contrats ({page})...");

					var contractsResult = await _requestService.GetContractsTC(lastContractsDownUpdate, page);
					if (!CheckForApiResult(contractsResult?.ApiResult, "Une erreur est survenue lors de la récupération des contrats"))
						break;

					if (contractsResult?.Result != null)
					{
						if (contractsResult?.Result != null)
						{
							await DatabaseService.SetContracts(contractsResult.Result);
						}
						needToGetNext = contractsResult.Result.Contracts?.Any() == true && contractsResult.Result.Limit <= contractsResult.Result.Contracts.Count();
					}

					page++;

				}
				lastContractsDownUpdate = null;
			}
			catch (Exception e)
			{
				LoggerService.Error(null, e);
				SendToast("Une erreur est survenue lors de la récupération des contrats");
			}
		}

	}
}
