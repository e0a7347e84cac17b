/*
 * Removes culture offers, their groups and their items from local storage when an item is flagged
 * for deletion or has expired, or when its group or offer is flagged. Four repositories are
 * loaded. Offers are joined to groups on Id and HarvestYear, and groups to items on GroupId and
 * HarvestYear. The joined rows are split into a delete set and a keep set by opposite filters, and
 * anything whose Id also appears in the keep set is spared. Offer details and obsolete objectives
 * are then removed.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Calnorex.Dorvenia.Helpers;
using Calnorex.Dorvenia.Model.DTOs.Down;
using Calnorex.Dorvenia.Model.Entities;
using Calnorex.Dorvenia.Services.Interfaces;
using PageUpX.DataAccess;
using SQLite;
using Calnorex.Dorvenia.Model.Entities.Interfaces;
using System.Reactive.Linq;

namespace Calnorex.Dorvenia.Services
{
    public partial class DatabaseService
    {
        /// <summary>
        /// Returns true only when all three DeleteOffers calls return true, and false after any
        /// exception. If any of the four repositories returns null or nothing, no offer, group,
        /// item or detail is deleted, but DeleteObsoleteOfferObjectifs still runs.
        /// </summary>
        private async Task<bool> DeleteObsoleteOffers()
        {
            try
            {
                _puxLogger.Info("Suppression des offres périmées et à supprimer...");
                bool isDeleted = true;

                // The user offers only gate the work on being non-empty; their contents are not
                // used afterwards.
                var userOffers = await _offersRepository.GetItemsAsync();
                if (userOffers != null && userOffers.Any())
                {
                    var cultureOffers = await _cultureOfferRepository.GetItemsAsync();
                    if (cultureOffers != null && cultureOffers.Any())
                    {
                        var offerGroups = await _cultureOfferGroupRepository.GetItemsAsync();
                        if (offerGroups != null && offerGroups.Any())
                        {
                            var cultureItems = await _cultureOfferItemRepository.GetItemsAsync();
                            if (cultureItems != null && cultureItems.Any())
                            {
                                // Each row is one offer, group and item triple, rebuilt as new
                                // entity objects for each level. The query is deferred, so it is
                                // re-run and DateTime.Now is re-read every time it is enumerated
                                // below.
                                var toDelete = cultureOffers.Join(offerGroups, offer => new { offer.Id, offer.HarvestYear }, offerGroup => new { Id = offerGroup.OfferId, offerGroup.HarvestYear },
                                                                  (offer, offerGroup) => new { offer, offerGroup })
                                                            .Join(cultureItems, a => new { Id = a.offerGroup.Id, a.offerGroup.HarvestYear }, item => new { Id = item.GroupId, item.HarvestYear }, (a, item) => new { a, item })
                                                            .Where(a => a.item.ToDelete || (a.item.ExpirationDate != null && a.item.ExpirationDate < DateTime.Now) || a.a.offerGroup.ToDelete || a.a.offer.ToDelete)
                                                            .Select(a => new
                                                            {
                                                                offers = new CultureOfferEntity(a.a.offer.OfferId, a.a.offer, null, null),
                                                                groups = new CultureOfferGroupEntity(a.a.offer.Id, a.a.offer.HarvestYear, a.a.offerGroup, null),
                                                                items = new CultureOfferItemEntity(a.a.offerGroup.Id, a.a.offerGroup.HarvestYear, a.item, null)
                                                            });

                                // This filter is the exact negation of the delete filter, so each
                                // joined row lands in exactly one set. An offer with no group, or
                                // a group with no item, produces no row and is never deleted here.
                                var toKeep = cultureOffers.Join(offerGroups, offer => new { offer.Id, offer.HarvestYear }, offerGroup => new { Id = offerGroup.OfferId, offerGroup.HarvestYear },
                                                                (offer, offerGroup) => new { offer, offerGroup })
                                                          .Join(cultureItems, a => new { Id = a.offerGroup.Id, a.offerGroup.HarvestYear }, item => new { Id = item.GroupId, item.HarvestYear }, (a, item) => new { a, item })
                                                          .Where(a => !a.item.ToDelete && !(a.item.ExpirationDate != null && a.item.ExpirationDate < DateTime.Now) && !a.a.offerGroup.ToDelete && !a.a.offer.ToDelete)
                                                          .Select(a => new
                                                          {
                                                              offers = new CultureOfferEntity(a.a.offer.OfferId, a.a.offer, null, null),
                                                              groups = new CultureOfferGroupEntity(a.a.offer.Id, a.a.offer.HarvestYear, a.a.offerGroup, null),
                                                              items = new CultureOfferItemEntity(a.a.offerGroup.Id, a.a.offerGroup.HarvestYear, a.item, null)
                                                          });

                                // Without kept rows, every level of every delete row is removed.
                                // The same parent may appear once per matching item.
                                var offersToDelete = toDelete?.Select(x => x.offers);
                                if (toKeep != null && toKeep.Any())
                                {
                                    // Example: offer O has group G1 with an expired item and group
                                    // G2 with a valid item. O's Id appears in toKeep, so O
                                    // survives. G1 and its item are absent from toKeep, so they
                                    // are deleted.
                                    offersToDelete = toDelete?.Where(x => !toKeep.Select(t => t.offers.Id).Contains(x.offers.Id)).Select(x => x.offers);
                                }
                                // The &= operator keeps any earlier failure, yet every later
                                // delete still runs.
                                isDeleted &= await DeleteOffers(offersToDelete);

                                var groupsToDelete = toDelete?.Select(x => x.groups);
                                if (toKeep != null && toKeep.Any())
                                {
                                    groupsToDelete = toDelete?.Where(x => !toKeep.Select(t => t.groups.Id).Contains(x.groups.Id)).Select(x => x.groups);
                                }
                                // Groups are filtered the same way by Id, so a group survives
                                // while any of its items is kept.
                                isDeleted &= await DeleteOffers(groupsToDelete);

                                var itemsToDelete = toDelete?.Select(x => x.items);
                                if (toKeep != null && toKeep.Any())
                                {
                                    itemsToDelete = toDelete?.Where(x => !toKeep.Select(t => t.items.Id).Contains(x.items.Id)).Select(x => x.items);
                                }
                                isDeleted &= await DeleteOffers(itemsToDelete);
                                // Details are removed by the CalnorexId of the items actually
                                // selected for deletion, after the kept items have been excluded.
                                // The result of this call is not included in isDeleted.
                                await DeleteOfferDetails(itemsToDelete.Select(x => x.CalnorexId));
                            }
                        }
                    }
                }

                // This runs whether or not the nested checks above passed, and its result does not
                // affect the returned value.
                await DeleteObsoleteOfferObjectifs();

                return isDeleted;
            }
            catch (Exception e)
            {
                // Any exception from the repositories, the joins or the deletions ends here.
                // Deletions that already completed are not undone.
                _puxLogger.Error(ex: e);
                return false;
            }
        }
    }
}
