/*
 * Declares the asynchronous storage contract keyed by TEntityIdType. Filters are written against
 * TCommonInterface, while arguments and results are the concrete TEntity, which must implement
 * that interface. Every write and delete reports success as a bool rather than returning the
 * affected entity. A second interface in the same file fixes the key type to long for entities
 * that implement the non-generic IPuxEntity.
 */
using PageUpX.Core.Entities;
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace PageUpX.DataAccess.Accessor
{
    /// <summary>
    /// TEntity must implement TCommonInterface, so a filter written over the interface type can be
    /// applied to stored TEntity values.
    /// </summary>
    public interface IPuxDataAccessor<TEntity, TCommonInterface, TEntityIdType> where TEntity : IPuxEntity<TEntityIdType>, TCommonInterface  where TCommonInterface : IPuxEntity<TEntityIdType>
    {
        Task<bool> DropAsync(bool recreate = false);
        
        Task<IEnumerable<TEntity>> GetItemsAsync(Expression<Func<TCommonInterface, bool>> filter = null);
        
        Task<TEntity> GetItemAsync(TEntityIdType id);
        
        Task<TEntity> GetItemAsync(Expression<Func<TCommonInterface, bool>> filter);
        
        Task<bool> UpdateItemAsync(TEntity item);
        
        Task<bool> UpdateItemsAsync(IEnumerable<TEntity> items);
        
        Task<bool> InsertItemAsync(TEntity item);
        
        Task<bool> InsertOrReplaceItemAsync(TEntity item);
        
        Task<bool> InsertOrReplaceItemsAsync(IEnumerable<TEntity> items);
        
        Task<bool> InsertItemsAsync(IEnumerable<TEntity> items);

        Task<bool> DeleteItemAsync(TEntity item);
        
        Task<bool> DeleteItemsAsync(IEnumerable<TEntity> items);

        Task<bool> DeleteItemsAsync(Expression<Func<TCommonInterface, bool>> filter);
    }
}

namespace PageUpX.DataAccess.Accessor
{
    /// <summary>
    /// Long-keyed accessor contract.
    /// </summary>
    public interface IPuxDataAccessor<TEntity, TCommonInterface> : IPuxDataAccessor<TEntity, TCommonInterface, long>
        where TEntity : IPuxEntity, TCommonInterface
        where TCommonInterface : IPuxEntity
    {
    }
}
