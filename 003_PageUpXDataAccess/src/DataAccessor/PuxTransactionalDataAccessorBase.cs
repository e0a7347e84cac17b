using PageUpX.Core;
using PageUpX.Core.Entities;
using PageUpX.Core.IoC;
using PageUpX.Core.Log;
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace PageUpX.DataAccess.DataAccessor
{
    /// <summary>
    /// Base for accessors that work with TEntity but can hand out TEntityDTO copies; filters are
    /// written against TCommonInterface so one expression fits both the entity and its DTO.
    /// </summary>
    public abstract class PuxTransactionalDataAccessorBase<TEntity, TEntityDTO, TCommonInterface, TEntityIdType> :
        IPuxTransactionalDataAccessor<TEntity, TCommonInterface, TEntityIdType>
        where TEntity : IPuxEntity<TEntityIdType>, TCommonInterface
        where TEntityDTO : IPuxEntityDto<TEntity, TEntityIdType>, IPuxEntity<TEntityIdType>, TCommonInterface
        where TCommonInterface : IPuxEntity<TEntityIdType>
    {
        /// <summary>
        /// Never null after construction unless both the argument and Pux.IoC are null; DTO
        /// creation depends on it.
        /// </summary>
        protected readonly IPuxIoCContainer _iocContainer;
        protected readonly IPuxLogger _logger;
        
        public abstract Task<bool> DropAsync(bool recreate = false);
        
        public abstract Task<IEnumerable<TEntity>> GetItemsAsync(Expression<Func<TCommonInterface, bool>> filter = null);
        
        public abstract Task<TEntity> GetItemAsync(TEntityIdType id);
        
        public abstract Task<TEntity> GetItemAsync(Expression<Func<TCommonInterface, bool>> filter);
        
        public abstract Task<bool> UpdateItemAsync(TEntity item);
        
        public abstract Task<bool> UpdateItemsAsync(IEnumerable<TEntity> items);
        
        public abstract Task<bool> InsertItemAsync(TEntity item);
        
        public abstract Task<bool> InsertOrReplaceItemAsync(TEntity item);
        
        public abstract Task<bool> InsertOrReplaceItemsAsync(IEnumerable<TEntity> items);
        
        public abstract Task<bool> InsertItemsAsync(IEnumerable<TEntity> items);
        
        public abstract Task<bool> DeleteItemAsync(TEntity item);
        
        public abstract Task<bool> DeleteItemsAsync(IEnumerable<TEntity> items);
        
        public abstract Task<bool> DeleteItemsAsync(Expression<Func<TCommonInterface, bool>> filter);
        
        /// <summary>
        /// Returns the save point name alongside the flag so a caller can later roll back to
        /// exactly this point.
        /// </summary>
        public abstract Task<(bool success, string transactionSavePoint)> BeginTransactionAsync();
        
        public abstract Task<(bool success, string transactionSavePoint)> SaveTransactionPointAsync();
        
        public abstract Task<bool> CommitTransactionAsync();
        
        /// <summary>
        /// Passing null as the save point leaves the choice of how far to roll back to the
        /// implementation.
        /// </summary>
        public abstract Task<bool> RollBackTransactionAsync(string transactionSavePoint = null);

        /// <summary>
        /// Logger is stored as given with no null check; GetNewDTOFromEntity calls it on failure,
        /// so a null logger turns a missing registration into a NullReferenceException.
        /// </summary>
        protected PuxTransactionalDataAccessorBase(IPuxLogger logger, IPuxIoCContainer iocContainer = null)
        {
            _logger = logger;
            
            // Falls back to the global container so subclasses can omit it; the fallback is read
            // once here, so later changes to Pux.IoC are not seen.
            if (iocContainer == null)
                iocContainer = Pux.IoC;

            _iocContainer = iocContainer;
        }
        
        /// <summary>
        /// Gets a new DTO mapped from <paramref name="entity"/> and registered with IoC as IPuxEntityDto{TEntity, TEntityIdType}. 
        /// Make sure to register TEntityDTO before calling this method, otherwise, null will be returned.
        /// </summary>
        /// <param name="entity">An entity that will be mapped to a new DTO.</param>
        /// <returns>A new DTO that maps <paramref name="entity"/> if TEntityDTO has been registered with IoC, otherwise null</returns>
        protected virtual TEntityDTO GetNewDTOFromEntity(TEntity entity)
        {
            // Any failure, including a missing registration, a throwing FromEntity or a failed
            // cast to TEntityDTO, is logged and turned into default instead of propagating.
            try
            {
                // Resolves by the interface, not by TEntityDTO, so whatever type is registered for
                // the interface must actually be TEntityDTO or the cast throws and null is
                // returned.
                return (TEntityDTO) _iocContainer.Resolve<IPuxEntityDto<TEntity, TEntityIdType>>().FromEntity(entity);
            }
            catch (Exception ex)
            {
                // entity.GetType() throws if entity is null, and that exception escapes from the
                // catch block.
                _logger.Warning($"Couldn't resolve and create DTO type for {entity.GetType()} please make sure to have " +
                                    $"registered it with IoC." + ex.ToString());
                // For a reference-type DTO this is null; callers must check before use.
                return default(TEntityDTO);
            }
        }
    }

    /// <summary>
    /// Shorthand for entities keyed by long, matching the non-generic IPuxEntity.
    /// </summary>
    public abstract class PuxTransactionalDataAccessorBase<TEntity, TEntityDTO, TCommonInterface>
        : PuxTransactionalDataAccessorBase<TEntity, TEntityDTO, TCommonInterface, long>
        where TEntity : IPuxEntity, TCommonInterface
        where TEntityDTO : IPuxEntityDto<TEntity>, IPuxEntity, TCommonInterface
        where TCommonInterface : IPuxEntity
    {
        public PuxTransactionalDataAccessorBase(IPuxLogger logger, IPuxIoCContainer iocContainer = null) : base(logger, iocContainer)
        {
        }
        
        /// <summary>
        /// Gets a new DTO mapped from <paramref name="entity"/> and registered with IoC as IPuxEntityDto{TEntity}. 
        /// Make sure to register TEntityDTO before calling this method, otherwise, null will be returned.
        /// </summary>
        /// <param name="entity">An entity that will be mapped to a new DTO.</param>
        /// <returns>A new DTO that maps <paramref name="entity"/> if TEntityDTO has been registered with IoC, otherwise null</returns>
        protected override TEntityDTO GetNewDTOFromEntity(TEntity entity)
        {
            // Same recovery as the base version, but resolves the long-keyed
            // IPuxEntityDto<TEntity> registration, so a DTO registered only under the
            // four-argument interface is not found here.
            try
            {
                return (TEntityDTO) _iocContainer.Resolve<IPuxEntityDto<TEntity>>().FromEntity(entity);
            }
            catch (Exception ex)
            {
                // As in the base version, a null entity makes this line throw.
                _logger.Warning($"Couldn't resolve and create DTO type for {entity.GetType()} please make sure to have " +
                                $"registered it with IoC." + ex.ToString());
                return default(TEntityDTO);
            }
        }
    }
}
