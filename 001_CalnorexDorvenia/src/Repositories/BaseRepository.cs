/*
 * Generic repository for any IPuxEntity over PageUpX's simple repository base, with no user or
 * company filtering; it only hands its data accessor to the base.
 */
namespace Calnorex.Dorvenia.Repositories
{
    using Calnorex.Dorvenia.Repositories.Interfaces;
    using PageUpX.DataAccess.DataAccessor;
    using PageUpX.DataAccess.Repository;

    public class BaseRepository<TEntity> : PuxSimpleRepositoryBase<TEntity>, IBaseRepository<TEntity>
        where TEntity : PageUpX.Core.Entities.IPuxEntity
    {
        public BaseRepository(IPuxSimpleDataAccessor<TEntity> puxDataAccess) : base(puxDataAccess)
        {
        }
    }
}
