/*
 * Extends the simple accessor contract with variants that also read and write an entity's
 * children. Every read, and every write except the two update variants, takes a recursive flag
 * that defaults to false. Unlike IPuxDataAccessor, filters are expressions over TEntity itself
 * rather than over a shared interface.
 */
using PageUpX.Core.Entities;
using PageUpX.DataAccess.Accessor;
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace PageUpX.DataAccess.DataAccessor
{
    public interface IPuxSimpleDataAccessorIncludingChildren<TEntity, TEntityIdType>
        : IPuxSimpleDataAccessor<TEntity, TEntityIdType>
        where TEntity : IPuxEntity<TEntityIdType>
    {
        Task<IEnumerable<TEntity>> GetItemsWithChildrenAsync(Expression<Func<TEntity, bool>> filter = null, bool recursive = false);
        
        Task<TEntity> GetItemWithChildrenAsync(TEntityIdType id, bool recursive = false);
        
        Task<TEntity> GetItemWithChildrenAsync(Expression<Func<TEntity, bool>> filter, bool recursive = false);
        
        /// <summary>
        /// Neither update overload takes a recursive flag, so how deep child updates go is left to
        /// the implementation.
        /// </summary>
        Task<bool> UpdateItemWithChildrenAsync(TEntity item);
        
        Task<bool> UpdateItemsWithChildrenAsync(IEnumerable<TEntity> items);
        
        Task<bool> InsertItemWithChildrenAsync(TEntity item, bool recursive = false);
        
        Task<bool> InsertOrReplaceItemWithChildrenAsync(TEntity item, bool recursive = false);
        
        Task<bool> InsertOrReplaceItemsWithChildrenAsync(IEnumerable<TEntity> items, bool recursive = false);
        
        Task<bool> InsertItemsWithChildrenAsync(IEnumerable<TEntity> items, bool recursive = false);

        Task<bool> DeleteItemWithChildrenAsync(TEntity item, bool recursive = false);
        
        Task<bool> DeleteItemsWithChildrenAsync(IEnumerable<TEntity> items, bool recursive = false);

        /// <summary>
        /// Unlike GetItemsWithChildrenAsync, this filter has no default value, so a caller must
        /// pass it explicitly.
        /// </summary>
        Task<bool> DeleteItemsWithChildrenAsync(Expression<Func<TEntity, bool>> filter, bool recursive = false);
    }
}
