/*
 * Declares the repository for data transfer stack items, with queries for items in error and for
 * items to transfer, optionally including those in error.
 */
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Calnorex.Dorvenia.Model.Entities;
using PageUpX.DataAccess.Repository;

namespace Calnorex.Dorvenia.Repositories.Interfaces
{
	public interface IDataTransferStackItemRepository : IPuxSimpleRepository<DataTransferStackItemEntity>
	{
		Task<IEnumerable<DataTransferStackItemEntity>> GetErrorItemsAsync();

		Task<IEnumerable<DataTransferStackItemEntity>> GetItemsToTransferAsync(bool includeErrorTranfer);
    }
}
