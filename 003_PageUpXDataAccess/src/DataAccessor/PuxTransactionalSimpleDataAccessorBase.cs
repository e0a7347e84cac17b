/*
 * Abstract base for transactional accessors whose filters are expressions over TEntity itself.
 * Every data and transaction operation is left abstract for a concrete store to implement. The
 * only shared state is the logger passed to the constructor. A second class fixes the key type to
 * long and also declares IPuxSimpleDataAccessor<TEntity>. Unlike PuxTransactionalDataAccessorBase,
 * it takes no IoC container and maps no DTOs.
 */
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
    public abstract class PuxTransactionalSimpleDataAccessorBase<TEntity, TEntityIdType> : 
        IPuxTransactionalSimpleDataAccessor<TEntity, TEntityIdType >
        where TEntity : IPuxEntity<TEntityIdType>
    {
        /// <summary>
        /// Stored exactly as the constructor receives it, with no null check, and readonly so
        /// derived accessors cannot replace it after construction.
        /// </summary>
        protected readonly IPuxLogger _logger;
        
        public abstract Task<bool> DropAsync(bool recreate = false);
        
        public abstract Task<IEnumerable<TEntity>> GetItemsAsync(Expression<Func<TEntity, bool>> filter = null);
        
        public abstract Task<TEntity> GetItemAsync(TEntityIdType id);
        
        public abstract Task<TEntity> GetItemAsync(Expression<Func<TEntity, bool>> filter);
        
        public abstract Task<bool> UpdateItemAsync(TEntity item);
        
        public abstract Task<bool> UpdateItemsAsync(IEnumerable<TEntity> items);
        
        public abstract Task<bool> InsertItemAsync(TEntity item);
        
        public abstract Task<bool> InsertOrReplaceItemAsync(TEntity item);
        
        public abstract Task<bool> InsertOrReplaceItemsAsync(IEnumerable<TEntity> items);
        
        public abstract Task<bool> InsertItemsAsync(IEnumerable<TEntity> items);

        public abstract Task<bool> DeleteItemAsync(TEntity item);
        
        public abstract Task<bool> DeleteItemsAsync(IEnumerable<TEntity> items);

        public abstract Task<bool> DeleteItemsAsync(Expression<Func<TEntity, bool>> filter);

        public abstract Task<(bool success, string transactionSavePoint)> BeginTransactionAsync();
        
        public abstract Task<(bool success, string transactionSavePoint)> SaveTransactionPointAsync();
        
        public abstract Task<bool> CommitTransactionAsync();
        
        /// <summary>
        /// The save point defaults to null, so callers can roll back without naming one; what a
        /// null save point means is defined by the derived class.
        /// </summary>
        public abstract Task<bool> RollBackTransactionAsync(string transactionSavePoint = null);
        
        public PuxTransactionalSimpleDataAccessorBase(IPuxLogger logger)
        {
            _logger = logger;
        }
    }

    /// <summary>
    /// Long-keyed variant that adds no members and only forwards the logger to the generic base.
    /// </summary>
    public abstract class PuxTransactionalSimpleDataAccessorBase<TEntity> :
        PuxTransactionalSimpleDataAccessorBase<TEntity, long>, IPuxSimpleDataAccessor<TEntity>
        where TEntity : IPuxEntity
    {
        public PuxTransactionalSimpleDataAccessorBase(IPuxLogger logger) : base(logger)
        {
        }
    }
}
