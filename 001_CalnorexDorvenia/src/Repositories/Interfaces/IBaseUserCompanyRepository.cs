/*
 * Declares a generic repository base for string-keyed entities. It adds an existence check and
 * filtered retrieval on top of the simple repository.
 */
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Calnorex.Dorvenia.Model.Entities;
using PageUpX.Core.Entities;
using PageUpX.DataAccess.Repository;

namespace Calnorex.Dorvenia.Repositories.Interfaces
{
    public interface IBaseUserCompanyRepository<T> : IPuxSimpleRepository<T, string> where T : IPuxEntity<string>
    {
        Task<bool> Any();

        Task<IEnumerable<T>> GetItemsBaseAsync(Expression<System.Func<T, bool>> filter = null);
    }
}
