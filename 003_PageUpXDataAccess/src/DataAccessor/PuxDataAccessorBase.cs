using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using PageUpX.Core.Entities;
using PageUpX.Core.IoC;
using PageUpX.Core.Log;
using PageUpX.Core;
using PageUpX.DataAccess.Accessor;

namespace PageUpX.DataAccess.DataAccessor
{
    /// <summary>
    /// Long-keyed accessor base; it overrides DTO creation to resolve the long-specific DTO
    /// interface rather than the generic one.
    /// </summary>
    public abstract class PuxDataAccessorBase<TEntity, TEntityDTO, TCommonInterface> : PuxDataAccessorBase<TEntity, TEntityDTO, TCommonInterface, long>, IPuxDataAccessor<TEntity, TCommonInterface>
        where TEntity : IPuxEntity, TCommonInterface
        where TEntityDTO : IPuxEntityDto<TEntity>, IPuxEntity, TCommonInterface
        where TCommonInterface : IPuxEntity
    {

        public PuxDataAccessorBase(IPuxLogger logger, IPuxIoCContainer iocContainer = null) : base(logger, iocContainer)
        { }



        /// <summary>
        /// This method is called internally whenever we need to convert a domain entity to a new DTO instance.
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        protected override TEntityDTO GetNewDTOFromEntity(TEntity entity)
        {
            // A missing registration or a failing conversion is logged as a warning and yields
            // default instead of throwing, so callers must handle a null DTO.
            try
            {
                // The cast throws if the registered DTO type is not TEntityDTO; that is caught
                // below as well and also produces default.
                return (TEntityDTO)_iocContainer.Resolve<IPuxEntityDto<TEntity>>().FromEntity(entity);
            }
            catch (Exception ex)
            {
                // A null entity makes entity.GetType() throw inside this catch block, and that
                // exception is not handled here.
                _logger.Warning($"Couldn't resolve and create DTO type for {entity.GetType()} please make sure to have registered it with IoC." + ex.ToString());
                return default(TEntityDTO);
            }
        }




    }

    /// <summary>
    /// Base for accessors that store entities as DTOs sharing TCommonInterface with the domain
    /// entity; concrete stores implement every abstract operation.
    /// </summary>
    public abstract class PuxDataAccessorBase<TEntity, TEntityDTO, TCommonInterface, TEntityIdType> : IPuxDataAccessor<TEntity, TCommonInterface, TEntityIdType>
       where TEntity : IPuxEntity<TEntityIdType>, TCommonInterface
       where TEntityDTO : IPuxEntityDto<TEntity, TEntityIdType>, IPuxEntity<TEntityIdType>, TCommonInterface
       where TCommonInterface : IPuxEntity<TEntityIdType>

    {
        protected readonly IPuxLogger _logger;
        protected readonly IPuxIoCContainer _iocContainer;

        /// <summary>
        /// The IoC container is optional; when it is omitted the global Pux.IoC container is used.
        /// </summary>
        protected PuxDataAccessorBase(IPuxLogger logger, IPuxIoCContainer iocContainer = null)
        {
            _logger = logger;
            // Resolved once at construction, so changes to Pux.IoC made later do not affect this
            // accessor.
            _iocContainer = iocContainer ?? Pux.IoC;
        }


        /// <summary>
        /// This method is called internally whenever we need to convert a domain entity to a new DTO instance.
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        protected virtual TEntityDTO GetNewDTOFromEntity(TEntity entity)
        {
            // A new DTO is resolved on every call, so each conversion yields a separate instance
            // when the DTO is registered as transient.
            try
            {
                // Requires the DTO to be registered under IPuxEntityDto of the entity and id type,
                // which the register helpers do.
                var result = _iocContainer.Resolve<IPuxEntityDto<TEntity, TEntityIdType>>().FromEntity(entity);
                return (TEntityDTO)result;
            }
            catch (Exception ex)
            {
                // Any failure ends up here: a missing registration, a throwing FromEntity or an
                // invalid cast.
                _logger.Warning($"Couldn't resolve and create DTO type for {entity.GetType()} please make sure to have registered it with IoC." + ex.ToString());
                return default(TEntityDTO);
            }
        }



        /// <summary>
        /// Drop the table backing the current domain object entity, optionally recreating it (its schema) immediately afterwards.
        /// </summary>
        /// <param name="recreate">boolean de facto defaulted to false.</param>
        /// <returns></returns>
        public abstract Task<bool> DropAsync(bool recreate = false);


        /// <summary>
        /// Retrieve the records backing the underlying entity that match an optionally supplied predicate.
        /// </summary>
        /// <param name="filter">A predicate function to qualify (whether a record needs to be included in the result collection) records. null/default value would fetch all records.</param>
        /// <returns></returns>
        public abstract Task<IEnumerable<TEntity>> GetItemsAsync(Expression<Func<TCommonInterface, bool>> filter = null);


        /// <summary>
        /// Retrieve a single record from the table backing the underlying entity with the supplied unique qualifier (most often the Id record).
        /// </summary>
        /// <param name="id">The unique qualifier for the record to retrieve.</param>
        /// <returns>A single Entity instance that matches the supplied qualifier.</returns>
        public abstract Task<TEntity> GetItemAsync(TEntityIdType id);

        /// <summary>
        /// Retrieve a single record from the table backing the underlying entity with the predicate to qualify the single record with.
        /// </summary>
        /// <param name="filter">Aa predicate function to qualify (whether a record needs to be included in the result collection) records..</param>
        /// <returns>A single Entity instance that matches the supplied filter.</returns>
        public abstract Task<TEntity> GetItemAsync(Expression<Func<TCommonInterface, bool>> filter);

        /// <summary>
        /// Update a supplied Entity instance. The supplied Entity should contain all of its instance's properties.
        /// </summary>
        /// <param name="item">The entity instance to update.</param>
        /// <returns>A bool indicating success (true) or failure (false). False is returned if and exception is thrown.</returns>
        public abstract Task<bool> UpdateItemAsync(TEntity item);


        /// <summary>
        /// Update a collection of supplied Entity instances. Each supplied Entity should contain all of its instance's properties.
        /// </summary>
        /// <param name="items">An enumerable/list of Entity instances.</param>
        /// <returns>A bool indicating success (true) or failure (false). False is returned if and exception is thrown.</returns>
        public abstract Task<bool> UpdateItemsAsync(IEnumerable<TEntity> items);


        /// <summary>
        /// Insert a supplied Entity instance. Each supplied Entity should contain all of its instance's properties.
        /// </summary>
        /// <param name="item">The entity isntance to insert/add.</param>
        /// <returns>A bool indicating success (true) or failure (false). False is returned if and exception is thrown.</returns>
        public abstract Task<bool> InsertItemAsync(TEntity item);



        /// <summary>
        /// Insert (or replace based on key value if record already exists) a supplied Entity instance. Each supplied Entity should contain all of its instance's properties.
        /// </summary>
        /// <param name="item">The entity isntance to insert/add.</param>
        /// <returns>A bool indicating success (true) or failure (false). False is returned if and exception is thrown.</returns>
        public abstract Task<bool> InsertOrReplaceItemAsync(TEntity item);



        /// <summary>
        /// Insert (or replace based on key value if record already exists) a collection of supplied Entity instances. Each supplied Entity should contain all of its instance's properties.
        /// </summary>
        /// <param name="items">An enumerable/list of Entity instances.</param>
        /// <returns>A bool indicating success (true) or failure (false). False is returned if and exception is thrown.</returns>
        public abstract Task<bool> InsertOrReplaceItemsAsync(IEnumerable<TEntity> items);



        /// <summary>}
        /// Insert a collection of supplied Entity instances. Each supplied Entity should contain all of its instance's properties.
        /// </summary>
        /// <param name="items">An enumerable/list of Entity instances.</param>
        /// <returns>A bool indicating success (true) or failure (false). False is returned if and exception is thrown.</returns>
        public abstract Task<bool> InsertItemsAsync(IEnumerable<TEntity> items);


        /// <summary>
        /// Delete the supplied Entity instance. The supplied Entity should contain values for all of its instance's properties.
        /// </summary>
        /// <param name="item">The entity instance to delete/remove.</param>
        /// <returns>A bool indicating success (true) or failure (false). False is returned if and exception is thrown.</returns>
        public abstract Task<bool> DeleteItemAsync(TEntity item);


        /// <summary>
        /// Delete the supplied collection of Entity instances. The supplied list of Entities should contain values for all of each of their instances' properties.
        /// </summary>
        /// <param name="items">The list of entity instances to delete/remove.</param>
        /// <returns>A bool indicating success (true) or failure (false). False is returned if and exception is thrown.</returns>
        public abstract Task<bool> DeleteItemsAsync(IEnumerable<TEntity> items);

        /// <summary>
        /// Delete the supplied collection of Entity instances. The supplied list of Entities should contain values for all of each of their instances' properties.
        /// </summary>
        /// <param name="filter">The list of entity instances to delete/remove.</param>
        /// <returns>A bool indicating success (true) or failure (false). False is returned if and exception is thrown.</returns>
        public abstract Task<bool> DeleteItemsAsync(Expression<Func<TCommonInterface, bool>> filter);

    }

    
}
