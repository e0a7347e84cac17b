/*
 * Stores NotificationEntity items and overrides bulk insert so that incoming items replace stored
 * ones sharing the same user, type and harvest year, with every incoming item inserted afterwards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Calnorex.Dorvenia.Model.Entities;
using Calnorex.Dorvenia.Repositories.Interfaces;
using PageUpX.DataAccess.DataAccessor;
using PageUpX.DataAccess.Repository;
using Xamarin.Forms;

namespace Calnorex.Dorvenia.Repositories
{
    public class NotificationRepository : PuxSimpleRepositoryBase<NotificationEntity>, INotificationRepository
    {
        public NotificationRepository(IPuxSimpleDataAccessor<NotificationEntity> puxDataAccess) : base(puxDataAccess)
        {
        }

        public override async Task<bool> InsertOrReplaceItemsAsync(IEnumerable<NotificationEntity> items)
        {
            // All stored items are read once, before the loop, and each incoming item is matched
            // against that same snapshot.
            var existingEntities = await GetItemsAsync();

            foreach (var item in items)
            {
                // The null-conditional compared with true skips deletion when the read returned
                // null; an item matching nothing, say user 5, type A, year 2023, deletes nothing.
                if (existingEntities?.Any(x => x.UserId == item.UserId && x.Type == item.Type && x.HarvestYear == item.HarvestYear) == true)
                {
                    var isDeleted = await DeleteItemsAsync(
                        existingEntities.Where(
                            x => x.UserId == item.UserId && x.Type == item.Type && x.HarvestYear == item.HarvestYear));
                }
            }
            // Returns true whatever the delete and insert calls report.
            var isInserted = await InsertItemsAsync(items);
            return true;
        }
    }
}
