using PageUpX.Core.Entities;

namespace PageUpX.DataAccess.Repository
{
    /// <summary>
    /// Repository whose entity is its own common interface; it carries the CRUD members of
    /// IPuxRepository.
    /// </summary>
    public interface IPuxSimpleRepository<TEntity, TEntityIdType> : IPuxRepository<TEntity, TEntity, TEntityIdType>
        where TEntity : IPuxEntity<TEntityIdType>
    {
    }

    /// <summary>
    /// Long-keyed simple repository.
    /// </summary>
    public interface IPuxSimpleRepository<TEntity> : IPuxSimpleRepository<TEntity, long>
        where TEntity : IPuxEntity
    {
    }

    /// <summary>
    /// Simple repository with transaction control.
    /// </summary>
    public interface IPuxTransactionalSimpleRepository<TEntity, TEntityIdType> :
        IPuxTransactionalRepository<TEntity, TEntity, TEntityIdType>, IPuxSimpleRepository<TEntity, TEntityIdType>
        where TEntity : IPuxEntity<TEntityIdType>
    {
    }

    /// <summary>
    /// Long-keyed simple repository with transaction control.
    /// </summary>
    public interface IPuxTransactionalSimpleRepository<TEntity> :
        IPuxTransactionalSimpleRepository<TEntity, long>, IPuxSimpleRepository<TEntity>
        where TEntity : IPuxEntity
    {
    }

    /// <summary>
    /// Long-keyed transactional repository.
    /// </summary>
    public interface IPuxTransactionalRepository<TEntity, TCommonInterface> :
        IPuxTransactionalRepository<TEntity, TCommonInterface, long>, IPuxRepository<TEntity, TCommonInterface>
        where TEntity : IPuxEntity, TCommonInterface
    {
    }
}
