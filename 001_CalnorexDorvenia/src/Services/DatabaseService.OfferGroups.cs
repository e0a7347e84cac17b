/*
 * Reads offer data from several local repositories, builds display wrappers from it, and can clear
 * those repositories. GetOffers joins offers to their culture offers, groups and unexpired items
 * for one harvest year. GetOffergroups builds, for one offer, one wrapper per group that still has
 * unexpired items, through GetOfferGroupWrapper. Culture, type and action references are
 * restricted to the current user from the preferences helper. Failures are logged and returned as
 * null or false rather than thrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Calnorex.Dorvenia.Commons.Enums;
using Calnorex.Dorvenia.Helpers.Interfaces;
using Calnorex.Dorvenia.Model.Entities;
using Calnorex.Dorvenia.Model.Entities.Interfaces.Base;
using Calnorex.Dorvenia.Model.EntityWrappers;
using Calnorex.Dorvenia.Repositories.Interfaces;
using Calnorex.Dorvenia.Services.Interfaces;
using PageUpX.Core.Log;

namespace Calnorex.Dorvenia.Services
{
    public partial class DatabaseService : IDatabaseService
    {
		/// <summary>
        /// Recupération des offres
        /// </summary>
		public async Task<IEnumerable<OfferCultureEntityWrapper>> GetOffers(long cultureId, int harvestYear)
        {
            // The query below is deferred, so the joins run only when the caller enumerates the
            // result, and run again on each enumeration.
            try
            {
	            var offers = await _offersRepository.GetItemsAsync();
	            var cultureOffers = await _cultureOfferRepository.GetItemsAsync(x => x.HarvestYear == harvestYear);

	            var cultureGroups = await _cultureOfferGroupRepository.GetItemsAsync(x => x.HarvestYear == harvestYear);
	            // Expired items are left out here, and because every join is an inner join, a
	            // group with no remaining item produces no wrapper.
	            var cultureItems = await _cultureOfferItemRepository.GetItemsAsync(x => x.HarvestYear == harvestYear && x.ExpirationDate > DateTime.Now);

	            // Only the reference matching cultureId is loaded, so a wrapper gets a culture
	            // name only when the offer's CalnorexId equals cultureId, and null otherwise.
	            var cultures = await _referenceRepository.GetItemsAsync(x => x.Type == ReferenceType.Culture && x.ReferenceId == cultureId && x.UserId == _preferencesHelper.UserId);


	            // One wrapper is produced per matching item, not per offer: an offer with two
	            // groups of three live items each appears six times.
	            var items = offers
		            .Join(cultureOffers,
			            userOffer => userOffer.Id,
			            offer => offer.OfferId,
			            (userOffer, offer) => new { userOffer, offer })

		            .Join(cultureGroups,
			            a => new { OfferId = a.offer.Id, a.offer.HarvestYear },
			            offerGroup => new { offerGroup.OfferId, offerGroup.HarvestYear },
			            (a, offerGroup) => new { a, offerGroup })

		            .Join(cultureItems,
			            a => new { Id = a.offerGroup.Id, HarvestYear = a.offerGroup.HarvestYear },
			            item => new { Id = item.GroupId, HarvestYear = item.HarvestYear },
			            (a, item) => new OfferCultureEntityWrapper(a.a.offer.Id, a.a.offer.IsDirectionVisible, cultures.FirstOrDefault(x => x.ReferenceId == a.a.offer.CalnorexId)?.Name, a.a.offer)
					);

                return items;
            }
            catch (Exception ex)
            {
                _puxLogger.Error(null, ex, nameof(GetOffers));
                // Returning null rather than an empty sequence means callers must check for null.
                return null;
            }
        }

        /// <summary>
        /// Recupération des offres
        /// </summary>
        public async Task<IEnumerable<OfferGroupEntityWrapper>> GetOffergroups(string offerId)
        {
            try
			{
				var cultureGroups = await _cultureOfferGroupRepository.GetItemsAsync(x => x.OfferId == offerId);
				// Items are not filtered by harvest year here; only the join on group Id below
				// ties them to this offer's groups.
				var cultureItems = await _cultureOfferItemRepository.GetItemsAsync(x => x.ExpirationDate > DateTime.Now);

				var types = await _referenceRepository.GetItemsAsync(x => x.Type == ReferenceType.Offre && x.UserId == _preferencesHelper.UserId);
				var actions = await _referenceRepository.GetItemsAsync(x => x.Type == ReferenceType.Action && x.UserId == _preferencesHelper.UserId);

				var objectifs = await _offerObjectifRepository.GetItemsAsync();

				// GroupBy keys are group Ids that came out of the join, so the First call below
				// always finds a matching group.
				var items = cultureGroups
					.Join(cultureItems,
						offerGroup => offerGroup.Id,
						item => item.GroupId,
						(offerGroup, item) => new { offerGroup, item })

					.GroupBy(a => a.item.GroupId, a => a.item)


					.Select(groupedItems => GetOfferGroupWrapper(
                                cultureGroups.First(x => x.Id == groupedItems.Key),
                                groupedItems.OrderBy(x => x.Position),
                                types,
                                actions,
                                objectifs
							)
					);

				// Groups are ordered by their own Position, while the items inside each group were
				// ordered by item Position above.
				return items?.OrderBy(x => x.Position);
            }
			catch(Exception ex)
			{
				_puxLogger.Error(null, ex, nameof(GetOffergroups));
				return null;
			}
        }

        private OfferGroupEntityWrapper GetOfferGroupWrapper(
            CultureOfferGroupEntity x,
            IEnumerable<CultureOfferItemEntity> items,
            IEnumerable<ReferenceEntity> types,
			IEnumerable<ReferenceEntity> actions,
			IEnumerable<OfferObjectifEntity> objectifs
                                                             )
        {
            // The type short name is looked up from the group's TypeId, once for the group and
            // again for each item.
            return new OfferGroupEntityWrapper(x,
                                  types.FirstOrDefault(type => x.TypeId == type.ReferenceId)?.ShortName,
                                  items.Select(item =>
									new OfferGroupItemEntityWrapper(x.Id, items.Last() == item, item,
					                     actions?.Where(action => item.ActionIds?.Any() == true && item.ActionIds.Contains(action.ReferenceId)),
					                     objectifs?.Where(obj => obj.OfferId == item.CalnorexId),
                                         types.FirstOrDefault(type => x.TypeId == type.ReferenceId)?.ShortName, item.OfferCompanies)));            
        }

        public async Task<bool> TruncateOffers()
        {
            try
            {
	            _puxLogger.Info("Suppression des offres (truncate)...");

	            // Each repository is dropped only if it holds data, and a drop that returns false
	            // is logged without changing the result.
	            if (await _offersRepository.Any())
	            {
		            _puxLogger.Info(await _offersRepository.DropAsync(true) ? "Offres supprimées" : "Offres non supprimées");
	            }

				if (await _cultureOfferRepository.Any())
				{
					_puxLogger.Info(await _cultureOfferRepository.DropAsync(true) ? "Offres (culture) supprimées" : "Offres non supprimées");
				}

                // The group repository is tested by loading all its rows instead of calling Any,
                // but the drop decision is the same.
                var cultureOffersGroups = await _cultureOfferGroupRepository.GetItemsAsync();
	            if (cultureOffersGroups?.Any() == true)
				{
					_puxLogger.Info(await _cultureOfferGroupRepository.DropAsync(true) ? "Offres (groupes) supprimées" : "Offres non supprimées");
				}

				if (await _cultureOfferItemRepository.Any())
				{
					_puxLogger.Info(await _cultureOfferItemRepository.DropAsync(true) ? "Offres (items) supprimées" : "Offres non supprimées");
				}


				if (await _offerObjectifRepository.Any())
				{
					_puxLogger.Info(await _offerObjectifRepository.DropAsync(true) ? "Offres (objectifs) supprimées" : "Offres non supprimées");
	            }
	            // True means no exception occurred, not that every drop succeeded.
	            return true;
            }
            catch (Exception ex)
            {
	            _puxLogger.Error(null, ex, nameof(TruncateOffers));
	            return false;
            }
        }
    }
}
