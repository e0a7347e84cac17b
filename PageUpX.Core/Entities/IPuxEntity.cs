// Part of PageUpX.Core, the maker's framework that is missing from the repository: written from
// the calls of 001 and 003 (entities, DTOs and data accessors).
namespace PageUpX.Core.Entities
{
    /// <summary>
    /// An entity stored by a data accessor, identified by its key.
    /// </summary>
    public interface IPuxEntity<TEntityIdType>
    {
        TEntityIdType Id { get; set; }
    }

    /// <summary>
    /// An entity keyed by a long.
    /// </summary>
    public interface IPuxEntity : IPuxEntity<long>
    {
    }

    /// <summary>
    /// A DTO that can be built from its entity; accessors resolve it from the IoC container.
    /// </summary>
    public interface IPuxEntityDto<TEntity, TEntityIdType>
    {
        IPuxEntityDto<TEntity, TEntityIdType> FromEntity(TEntity entity);
    }

    /// <summary>
    /// A DTO of an entity keyed by a long.
    /// </summary>
    public interface IPuxEntityDto<TEntity> : IPuxEntityDto<TEntity, long>
    {
    }
}
