/*
 * Stores a downloaded offers payload as a hierarchy of offer, culture offers, groups, items and
 * objectives, and reads it back as joined wrappers. SetOffers may truncate first, then writes each
 * level top-down so every entity carries the key of its parent built at the level above, then
 * removes obsolete offers. Any failed write or exception makes it return false. GetOffers loads
 * each table, keeps only unexpired items and the current user's cultures, and joins the levels on
 * id and harvest year.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Calnorex.Dorvenia.Commons.Enums;
using Calnorex.Dorvenia.Model.DTOs.Down;
using Calnorex.Dorvenia.Model.EntityWrappers;
using Calnorex.Dorvenia.Model.Entities;
using Calnorex.Dorvenia.Services.Interfaces;

namespace Calnorex.Dorvenia.Services
{
    public partial class DatabaseService : IDatabaseService
    {
        #region  -----  Public Commands  -----
        
        public async Task<bool> SetOffers(OffersDownDto dto)
        {
            try
            {
                if (dto == null) return false;
                // When DeleteAll is set and truncation fails, nothing is written.
                if (dto.DeleteAll) if (!await TruncateOffers()) return false;
            
                // The Id of this entity becomes the parent key passed to every culture offer
                // below.
                var userOffer = new OffersEntity(dto);
                if (!await _offersRepository.InsertOrReplaceItemAsync(userOffer)) return false;

                var total = dto.Cultures?.Count() ?? 0;
                _puxLogger.Info($"Total offres à insérer : {total}");

                // A culture is kept only if at least one of its groups has at least one item.
                // Group items are read without null checks.
                var offersWithValues = dto.Cultures?.Where(x => x.Groups?.Any(g => g.Items.Any()) == true);
                // This parses as (total - count) ?? 0, so with 5 cultures of which 3 have items it
                // logs 2, and when Cultures is null it logs 0.
                _puxLogger.Info($"Offres sans groupe ni item : {total - offersWithValues?.Count() ?? 0}");
                // The nested writes only run when some culture has groups and at least one culture
                // passed the item filter; otherwise control goes straight to the obsolete cleanup.
                if (dto.Cultures?.Any(x => x.Groups?.Any() == true) == true && offersWithValues?.Any() == true)
                {
                    var offers = offersWithValues.Select(culture => new CultureOfferEntity(userOffer.Id, culture, culture.Groups, userOffer.IsDirectionVisible));
                    if (!await _cultureOfferRepository.InsertOrReplaceItemsAsync(offers)) return false;
                    _puxLogger.Info($"Offres insérées ou mises à jour : {offers.Count()}");

                    if (offers.Any(x => x.Groups?.Any() == true))
                    {
                        // Groups are keyed by the culture offer's Id plus HarvestYear, the same
                        // pair GetOffers joins on.
                        var groups = offers.SelectMany(offer => offer.Groups.Select(x => new CultureOfferGroupEntity(offer.Id, offer.HarvestYear, x, x.Items)));
                        if (!await _cultureOfferGroupRepository.InsertOrReplaceItemsAsync(groups)) return false;
                        _puxLogger.Info($"Groupes insérés ou mis à jour : {groups.Count()}");

                        if (groups.Any(x => x.Items?.Any() == true))
                        {
                            // Items are keyed by the group's Id plus HarvestYear, again matching
                            // the join in GetOffers.
                            var items = groups.SelectMany(group => group.Items.Select(x => new CultureOfferItemEntity(group.Id, group.HarvestYear, x, x.Objectifs)));
                            if (!await _cultureOfferItemRepository.InsertOrReplaceItemsAsync(items)) return false;
                            _puxLogger.Info($"Items insérés ou mis à jour : {items.Count()}");

                            if (items.Any(x => x.Objectifs?.Any() == true))
                            {
                                var itemWithObjectifs = items.Where(x => x.Objectifs?.Any() == true);
                                // Items are ordered by Position before flattening, and the last
                                // argument is true only for an objective equal to the last of its
                                // item's list, so with three objectives only the third gets true.
                                if (!await _offerObjectifRepository.InsertOrReplaceItemsAsync(itemWithObjectifs
                                                                                                  .OrderBy(obj => obj.Position)
                                                                                                  .SelectMany(x => x.Objectifs.Select(obj => new OfferObjectifEntity(x.CalnorexId, obj, x.Objectifs.Last() == obj)))))
                                    return false;
                                _puxLogger.Info($"Objectifs insérés ou mis à jour : {itemWithObjectifs.SelectMany(x => x.Objectifs).Count()}");
                            }
                        }
                    }
                }

                // Cleanup runs on every successful path, including when no cultures were written.
                if (!await DeleteObsoleteOffers()) return false;
                return true;
            }
            catch (Exception e)
            {
                _puxLogger.Error(null, e);
                return false;
            }
        }
        
        public async Task<IEnumerable<OfferCultureEntityWrapper>> GetOffers()
        {
            try
            {
                var offers         = await _offersRepository.GetItemsAsync();
                var cultureOffers  = await _cultureOfferRepository.GetItemsAsync();
                var cultureGroups  = await _cultureOfferGroupRepository.GetItemsAsync();
                // Items expiring before the current local time are excluded, so groups left with
                // no item drop out of the inner joins.
                var cultureItems   = await _cultureOfferItemRepository.GetItemsAsync(x => x.ExpirationDate > DateTime.Now);
                // Only the current user's culture references are used, to look up each wrapper's
                // name.
                var cultures       = await _referenceRepository.GetItemsAsync(x => x.Type == ReferenceType.Culture && x.UserId == _preferencesHelper.UserId);

                // All joins are inner joins producing one wrapper per surviving item, so an offer
                // with two groups of three items yields six wrappers; the name is null when no
                // culture reference matches CalnorexId.
                var items = offers.Join(
                                           cultureOffers, userOffer => userOffer.Id, offer => offer.OfferId,
                                           (userOffer, offer) => new { userOffer, offer })
                                  .Join(cultureGroups,
                                        a => new { OfferId = a.offer.Id, a.offer.HarvestYear }, offerGroup => new { OfferId = offerGroup.OfferId, offerGroup.HarvestYear },
                                        (a, offerGroup) => new { a, offerGroup })
                                  .Join(cultureItems,
                                        a => new { OfferId = a.offerGroup.Id, a.offerGroup.HarvestYear },
                                        item => new { OfferId = item.GroupId, item.HarvestYear },
                                        (a, item) =>
                                            new OfferCultureEntityWrapper(a.a.offer.Id, a.a.offer.IsDirectionVisible, cultures.FirstOrDefault(x => x.ReferenceId == a.a.offer.CalnorexId)?.Name, a.a.offer));
                // The joins are deferred and run when the caller enumerates the result, outside
                // this try block.
                return items;
            }
            catch (Exception e)
            {
                _puxLogger.Error(null, e);
                // Failure yields null rather than an empty sequence, so callers must check for it.
                return null;
            }
        }
        
        #endregion
    }
}
