/*
 * Transactional repositories for entities that serve as their own common interface, one with a
 * chosen id type and one fixed to long; both only pass the accessor on to the transactional base.
 */
using PageUpX.Core.Entities;
using PageUpX.DataAccess.DataAccessor;
using System.Linq.Expressions;

namespace PageUpX.DataAccess.Repository
{
    public class PuxTransactionalSimpleRepository<TEntity, TEntityIdType> :
        PuxTransactionalRepositoryBase<TEntity, TEntity, TEntityIdType>,
        IPuxTransactionalSimpleRepository<TEntity, TEntityIdType>
        where TEntity : IPuxEntity<TEntityIdType>
    {
        public PuxTransactionalSimpleRepository(IPuxTransactionalSimpleDataAccessor<TEntity, TEntityIdType> puxDataAccess) : base(puxDataAccess)
        {

        }
    }

    public class PuxTransactionalSimpleRepository<TEntity> :
        PuxTransactionalSimpleRepository<TEntity, long>,
        IPuxTransactionalSimpleRepository<TEntity>
        where TEntity : IPuxEntity
    {
        /// <summary>
        /// Needs the two-argument simple accessor to convert to the long-keyed transactional form
        /// for this call to compile.
        /// </summary>
        public PuxTransactionalSimpleRepository(IPuxTransactionalSimpleDataAccessor<TEntity> puxDataAccess) : base(puxDataAccess)
        {

        }
    }

}
