/*
 * Declares a repository for form element items. It can look up the items of one element, or of a
 * whole set of elements in one call.
 */
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Calnorex.Dorvenia.Model.Entities;
using PageUpX.DataAccess.Repository;

namespace Calnorex.Dorvenia.Repositories.Interfaces
{
	public interface ICeretraceFormElementItemRepository : IBaseUserCompanyRepository<CeretraceFormElementItemEntity>
    {
        Task<IEnumerable<CeretraceFormElementItemEntity>> GetItemsFromElements(IEnumerable<CeretraceFormElementEntity> elements);

        Task<IEnumerable<CeretraceFormElementItemEntity>> GetItemsFromElement(CeretraceFormElementEntity element);
    }
}
