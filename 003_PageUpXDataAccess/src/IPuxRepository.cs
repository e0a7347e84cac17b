/*
 * Declares the asynchronous repository contract, which has the same operation set as
 * IPuxDataAccessor. Filters are written over TCommonInterface, and writes and deletes return bool
 * success flags. A second interface fixes the key type to long.
 */
using PageUpX.Core.Entities;
using System;
using System.Collections.Generic;
using System.Linq.Expressions;

namespace PageUpX.DataAccess
{
    /// <summary>
    /// Only TEntity is constrained to IPuxEntity&lt;TEntityIdType&gt;. Unlike in the accessor
    /// contract, TCommonInterface may be any type that TEntity implements.
    /// </summary>
    public interface IPuxRepository<TEntity, TCommonInterface, TEntityIdType> where TEntity : IPuxEntity<TEntityIdType>, TCommonInterface
    {
        /// <summary>
        /// With recreate false the store is only dropped, as in the accessor contracts.
        /// </summary>
        System.Threading.Tasks.Task<bool> DropAsync(bool recreate = false);
        System.Threading.Tasks.Task<IEnumerable<TEntity>> GetItemsAsync(Expression<Func<TCommonInterface, bool>> filter = null);
        System.Threading.Tasks.Task<TEntity> GetItemAsync(TEntityIdType id);
        System.Threading.Tasks.Task<TEntity> GetItemAsync(Expression<Func<TCommonInterface, bool>> filter);
        System.Threading.Tasks.Task<bool> UpdateItemAsync(TEntity item);
        System.Threading.Tasks.Task<bool> UpdateItemsAsync(IEnumerable<TEntity> items);
        System.Threading.Tasks.Task<bool> InsertItemAsync(TEntity item);
        System.Threading.Tasks.Task<bool> InsertOrReplaceItemAsync(TEntity item);
        System.Threading.Tasks.Task<bool> InsertOrReplaceItemsAsync(IEnumerable<TEntity> items);
        System.Threading.Tasks.Task<bool> InsertItemsAsync(IEnumerable<TEntity> items);
        System.Threading.Tasks.Task<bool> DeleteItemAsync(TEntity item);
        System.Threading.Tasks.Task<bool> DeleteItemsAsync(IEnumerable<TEntity> items);
        /// <summary>
        /// This overload has no default filter, so it is chosen only when a filter expression is
        /// passed. The overload that takes a list of items uses IEnumerable instead.
        /// </summary>
        System.Threading.Tasks.Task<bool> DeleteItemsAsync(Expression<Func<TCommonInterface, bool>> filter);
    }
}

namespace PageUpX.DataAccess
{
    /// <summary>
    /// Long-keyed repository contract.
    /// </summary>
    public interface IPuxRepository<TEntity, TCommonInterface> : IPuxRepository<TEntity, TCommonInterface, long>
        where TEntity : IPuxEntity, TCommonInterface
    {
    }
}
