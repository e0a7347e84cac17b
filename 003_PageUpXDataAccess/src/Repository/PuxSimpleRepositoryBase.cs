using System;
using System.Linq.Expressions;
using PageUpX.Core.Entities;
using PageUpX.DataAccess.DataAccessor;

namespace PageUpX.DataAccess.Repository
{
    /// <summary>
    /// Base Repository that employs the supplied Entity Type for the Key Value Type and Class object Type
    /// </summary>
    /// <typeparam name="TEntity"></typeparam>
    public class PuxSimpleRepositoryBase<TEntity, TEntityIdType>
       : PuxRepositoryBase<TEntity, TEntity, TEntityIdType>, IPuxSimpleRepository<TEntity, TEntityIdType>
        where TEntity : IPuxEntity<TEntityIdType>
    {

        /// <summary>
        /// Uses the entity itself as the common interface, so filters are written directly against
        /// the entity type.
        /// </summary>
        public PuxSimpleRepositoryBase(IPuxSimpleDataAccessor<TEntity, TEntityIdType> puxDataAccess) : base(puxDataAccess)
        {

        }



    }

    /// <summary>
    /// Base Repository that employs Long as the Entity Id Key Value Type
    /// </summary>
    /// <typeparam name="TEntity"></typeparam>
    public class PuxSimpleRepositoryBase<TEntity>
        : PuxSimpleRepositoryBase<TEntity, long>, IPuxSimpleRepository<TEntity>
        where TEntity : IPuxEntity
    {
        /// <summary>
        /// Long-keyed variant that only narrows the accessor type it accepts.
        /// </summary>
        public PuxSimpleRepositoryBase(IPuxSimpleDataAccessor<TEntity> puxDataAccess) : base(puxDataAccess)
        {

        }

    }
}
