/*
 * Selects queued data-transfer items by their synchronization state, using the filter overload of
 * GetItemsAsync inherited from PuxSimpleRepositoryBase. Both queries return the base task directly
 * rather than awaiting it.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Calnorex.Dorvenia.Commons.Enums;
using Calnorex.Dorvenia.Model.Entities;
using Calnorex.Dorvenia.Repositories.Interfaces;
using PageUpX.DataAccess.DataAccessor;
using PageUpX.DataAccess.Repository;

namespace Calnorex.Dorvenia.Repositories
{
    public class DataTransferStackItemRepository : PuxSimpleRepositoryBase<DataTransferStackItemEntity>, IDataTransferStackItemRepository
    {
        public DataTransferStackItemRepository(IPuxSimpleDataAccessor<DataTransferStackItemEntity> puxDataAccess) 
            : base(puxDataAccess)
        {
        }

        /// <summary>
        /// Returns only items in the Error state, the same items GetItemsToTransferAsync adds when
        /// its flag is set.
        /// </summary>
        public Task<IEnumerable<DataTransferStackItemEntity>> GetErrorItemsAsync()
                => this.GetItemsAsync(x => x.State == DataSyncState.Error);

        public Task<IEnumerable<DataTransferStackItemEntity>> GetItemsToTransferAsync(bool includeErrorTranfer)
        {
            // With the flag set, failed items come back alongside those awaiting synchronization.
            // Items in any other state are not returned by either branch.
            if (includeErrorTranfer)
                return this.GetItemsAsync(x => x.State == DataSyncState.AwaitingForSynchronization || x.State == DataSyncState.Error);

            return this.GetItemsAsync(x => x.State == DataSyncState.AwaitingForSynchronization);
        }
    }
}
