using PageUpX.Core.Entities;
using PageUpX.DataAccess.Accessor;

namespace PageUpX.DataAccess.DataAccessor
{
    /// <summary>
    /// Accessor with no DTO layer: the entity is its own common interface, so filters are written
    /// against the entity.
    /// </summary>
    public interface IPuxSimpleDataAccessor<TEntity, TEntityIdType> : IPuxDataAccessor<TEntity, TEntity, TEntityIdType>
        where TEntity : IPuxEntity<TEntityIdType>
    {
    }

    /// <summary>
    /// Long-keyed simple accessor.
    /// </summary>
    public interface IPuxSimpleDataAccessor<TEntity> : IPuxSimpleDataAccessor<TEntity, long>
        where TEntity : IPuxEntity
    {
    }

    /// <summary>
    /// Simple accessor with transaction control.
    /// </summary>
    public interface IPuxTransactionalSimpleDataAccessor<TEntity, TEntityIdType> :
        IPuxTransactionalDataAccessor<TEntity, TEntity, TEntityIdType>, IPuxSimpleDataAccessor<TEntity, TEntityIdType>
        where TEntity : IPuxEntity<TEntityIdType>
    {
    }

    /// <summary>
    /// Long-keyed simple accessor with transaction control.
    /// </summary>
    public interface IPuxTransactionalSimpleDataAccessor<TEntity> :
        IPuxTransactionalSimpleDataAccessor<TEntity, long>, IPuxSimpleDataAccessor<TEntity>
        where TEntity : IPuxEntity
    {
    }

    /// <summary>
    /// Long-keyed transactional accessor with a DTO layer.
    /// </summary>
    public interface IPuxTransactionalDataAccessor<TEntity, TCommonInterface> :
        IPuxTransactionalDataAccessor<TEntity, TCommonInterface, long>, IPuxDataAccessor<TEntity, TCommonInterface>
        where TEntity : IPuxEntity, TCommonInterface
        where TCommonInterface : IPuxEntity
    {
    }

    /// <summary>
    /// Long-keyed accessor that also handles child records.
    /// </summary>
    public interface IPuxSimpleDataAccessorIncludingChildren<TEntity> :
        IPuxSimpleDataAccessorIncludingChildren<TEntity, long>, IPuxSimpleDataAccessor<TEntity>
        where TEntity : IPuxEntity
    {
    }
}
