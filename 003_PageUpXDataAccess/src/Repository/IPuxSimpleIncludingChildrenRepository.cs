using PageUpX.Core.Entities;
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace PageUpX.DataAccess.Repository
{
    /// <summary>
    /// Repository version of the child-aware contract; the documented "one transaction" guarantees
    /// for list operations are left to implementations to honour.
    /// </summary>
    public interface IPuxSimpleIncludingChildrenRepository<TEntity, TEntityIdType>
            : IPuxSimpleRepository<TEntity, TEntityIdType> where TEntity : IPuxEntity<TEntityIdType>
    {
        /// <summary>
        /// Gets a list of items, using the PuxRepository
        /// </summary>
        /// <param name="filter">An optional filter, leave null to retrieve all items/</param>
        /// <param name="recursive">True to load children objects recursively, false to load only one level deep.</param>
        /// <returns>An IEnumerable of TEntity where this condition is true (if passed), by default a
        ///          list of all items where the children objects have not been loaded (IsDataLoaded propery will be false).</returns>
        Task<IEnumerable<TEntity>> GetItemsWithChildrenAsync(Expression<System.Func<TEntity, bool>> filter = null, bool recursive = false);
        
        /// <summary>
        /// Gets an optional instance of TEntity with children objects using the PuxRepository
        /// </summary>
        /// <param name="id">The Id of the item to retrieve.</param>
        /// <param name="recursive">True to load children objects recursively, false to load only one level deep.</param>
        /// <returns>An instance of TEntity if the condition id == ItemId, null if not.</returns>
        Task<TEntity> GetItemWithChildrenAsync(TEntityIdType id, bool recursive = false);
        
        /// <summary>
        /// Gets an optional instance of TEntity with children objects using the PuxRepository
        /// </summary>
        /// <param name="filter">An optional filter, only the first item that returns true will be retrieved.</param>
        /// <param name="recursive">True to load children objects recursively, false to load only one level deep.</param>
        /// <returns>An instance of TEntity if the condition is true, null if not.</returns>
        Task<TEntity> GetItemWithChildrenAsync(Expression<System.Func<TEntity, bool>> filter, bool recursive = false);
        
        /// <summary>
        /// Updates an item using the PuxRepository
        /// </summary>
        /// <param name="item">The item to be updated.</param>
        /// <returns>True if it was succeeds, false it it fails.</returns>
        Task<bool> UpdateItemWithChildrenAsync(TEntity item);
        
        /// <summary>
        /// Updates a list of items in one transaction, using the PuxRepository
        /// </summary>
        /// <param name="items">The items to be updated.</param>
        /// <returns>True if it was succeeds, false it it fails. If one fails, they all fail.</returns>
        Task<bool> UpdateItemsWithChildrenAsync(IEnumerable<TEntity> items);
        
        /// <summary>
        /// Inserts an item using the PuxRepository
        /// </summary>
        /// <param name="item">The item to be inserted.</param>
        /// <param name="recursive">True to insert with recursion through all children objects, false to insert only the top-most object.</param>
        /// <returns>True if it was succeeds, false it it fails.</returns>
        Task<bool> InsertItemWithChildrenAsync(TEntity item, bool recursive = false);

        /// <summary>
        /// Inserts an item or replaces it if it already exists using the PuxRepository
        /// </summary>
        /// <param name="item">The item to be inserted or replaced.</param>
        /// <param name="recursive">True to insert or replace with recursion through all children objects, false to insert or replace only the top-most object.</param>
        /// <returns>True if it was succeeds, false it it fails.</returns>
        Task<bool> InsertOrReplaceItemWithChildrenAsync(TEntity item, bool recursive = false);
        
        /// <summary>
        /// Inserts or replaces a list of items in one transaction, using the PuxRepository
        /// </summary>
        /// <param name="items">The items to be inserted or replaced.</param>
        /// <returns>True if it was succeeds, false it it fails. If one fails, they all fail.</returns>
        Task<bool> InsertOrReplaceItemsWithChildrenAsync(IEnumerable<TEntity> items, bool recursive = false);
        
        /// <summary>
        /// Inserts a list of items in one transaction, using the PuxRepository
        /// </summary>
        /// <param name="items">The items to be inserted.</param>
        /// <param name="recursive">True to insert with recursion through all children objects, false to insert only the top-most object.</param>
        /// <returns>True if it was succeeds, false it it fails. If one fails, they all fail.</returns>
        Task<bool> InsertItemsWithChildrenAsync(IEnumerable<TEntity> items, bool recursive = false);
        
        /// <summary>
        /// Deletes an item using the PuxRepository
        /// </summary>
        /// <param name="item">The item to be deletes.</param>
        /// <param name="recursive">True to delete with recursion through all children objects, false to delete only the top-most object.</param>
        /// <returns>True if it was succeeds, false it it fails.</returns>
        Task<bool> DeleteItemWithChildrenAsync(TEntity item, bool recursive = false);
        
        /// <summary>
        /// Deletes a list of items in one transaction, using the PuxRepository
        /// </summary>
        /// <param name="items">The items to be deleted.</param>
        /// <param name="recursive">True to delete with recursion through all children objects, false to delete only the top-most object.</param>
        /// <returns>True if it was succeeds, false it it fails. If one fails, they all fail.</returns>
        Task<bool> DeleteItemsWithChildrenAsync(IEnumerable<TEntity> items, bool recursive = false);
        
        /// <summary>
        /// Deletes a list of items in one transaction, using the PuxRepository
        /// </summary>
        /// <param name="filter">An optional filter, null to not delete anything.</param>
        /// <param name="recursive">True to delete with recursion through all children objects, false to delete only the top-most object.</param>
        /// <returns>True if it was succeeds, false it it fails. If one fails, they all fail.</returns>
        Task<bool> DeleteItemsWithChildrenAsync(Expression<System.Func<TEntity, bool>> filter, bool recursive = false);
    }   
}
