using PageUpX.Core.Entities;
using PageUpX.DataAccess.Repository;

namespace Calnorex.Dorvenia.Repositories.Interfaces
{
    /// <summary>
    /// Plain repository of an entity keyed by a long.
    /// </summary>
    public interface IBaseRepository<TEntity> : IPuxSimpleRepository<TEntity>
        where TEntity : IPuxEntity
    {
    }
}
