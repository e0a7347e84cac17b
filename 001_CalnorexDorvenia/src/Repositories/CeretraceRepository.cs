/*
 * Allocates identifiers for forms, finds forms by identifier or as the highest one, and duplicates
 * a form under a fresh identifier. DuplicateItem relies on GetAvailableBLCalnorexId. Because it
 * stamps SynchedDate on the copy, that copy falls into the synced set from which the next
 * identifier is computed.
 */
using System.Linq;
using System.Threading.Tasks;
using Calnorex.Dorvenia.Model.Entities;
using Calnorex.Dorvenia.Model.EntityWrappers;
using Calnorex.Dorvenia.Repositories.Interfaces;
using PageUpX.DataAccess.DataAccessor;

namespace Calnorex.Dorvenia.Repositories
{
    public class CeretraceRepository : BaseUserCompanyRepository<CeretraceEntity, long>
        , ICeretraceRepository
    {
        public CeretraceRepository(IPuxSimpleDataAccessor<CeretraceEntity, string> puxDataAccess)
            : base(puxDataAccess)
        {
        }

        /// <summary>
        /// With synced ids {3, 5} this returns 6. With only unsynced ids {2, 4} it returns 4, the
        /// unsynced maximum without adding one. With no rows it returns 1.
        /// </summary>
        public async Task<long> GetAvailableBLCalnorexId()
        {
            var entities = await this.GetItemsAsync();
            if (entities?.Any(x => x.SynchedDate.HasValue) == true)
            {
                return entities.Where(x => x.SynchedDate.HasValue).Max(x => x.CalnorexId) + 1;
            }
            else if (entities?.Any(x => !x.SynchedDate.HasValue) == true)
            {
                return entities.Where(x => !x.SynchedDate.HasValue).Max(x => x.CalnorexId);
            }

            return 1;
        }

        public async Task<CeretraceEntity> GetLastCeretrace()
        {
            var entities = await this.GetItemsAsync();
            if (entities?.Any() == true)
            {
                // The whole set is sorted in memory, and the row with the highest CalnorexId is
                // returned.
                return entities.OrderBy(x => x.CalnorexId)?.Last();
            }

            return null;
        }

        public async Task<CeretraceEntity> GetCeretraceEntity(long calnorexId)
        {
            var entities = await this.GetItemsAsync(x => x.CalnorexId == calnorexId);
            if (entities?.Any() == true)
            {
                return entities?.FirstOrDefault();
            }

            return null;
        }

        public async Task<long?> DuplicateItem(CeretraceWrapper source)
        {
            // existingEntity is null when no stored form has the source id, and it is passed to
            // the constructor as is.
            var existingEntity = await this.GetItemAsync(x => x.CalnorexId == source.CalnorexId);

            var calnorexId = await GetAvailableBLCalnorexId();
            var ceretraceToAdd = new CeretraceEntity(calnorexId, source.HarvestYear, existingEntity);
            // Marking the copy as synced makes the next call to GetAvailableBLCalnorexId move past
            // this identifier.
            ceretraceToAdd.SynchedDate = System.DateTime.Now;

            // The new id is returned only when the base insert-or-replace reports success;
            // otherwise the method returns null.
            if (await this.InsertOrReplaceItemAsync(ceretraceToAdd))
                return calnorexId;
            else
                return null;
        }
    }
}
