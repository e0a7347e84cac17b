using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using PageUpX.Core.Entities;
using PageUpX.Core.Log;

namespace PageUpX.DataAccess.DataAccessor
{
    /// <summary>
    /// Despite its name this variant derives from the simple accessor base and implements only the
    /// simple interface, so it exposes none of the WithChildren operations.
    /// </summary>
    public abstract class PuxSimpleDataAccessorIncludingChildrenBase<TEntity> : PuxSimpleDataAccessorBase<TEntity, long>, IPuxSimpleDataAccessor<TEntity>
        where TEntity : IPuxEntity
    {
        public PuxSimpleDataAccessorIncludingChildrenBase(IPuxLogger logger) : base(logger)
        {

        }

       

    }

    /// <summary>
    /// Non-generic class with no members.
    /// </summary>
    public class PuxSimpleDataAccessorIncludingChildrenBase
    {

    }

    /// <summary>
    /// Base for accessors that can also load and store entities together with their child records.
    /// </summary>
    public abstract class PuxSimpleDataAccessorIncludingChildrenBase<TEntity, TEntityIdType> : IPuxSimpleDataAccessorIncludingChildren<TEntity, TEntityIdType>

      where TEntity :  IPuxEntity<TEntityIdType>
    {

        protected readonly IPuxLogger _logger;

        /// <summary>
        /// As in the simple base, only the logger is stored and it is not checked for null.
        /// </summary>
        public PuxSimpleDataAccessorIncludingChildrenBase(IPuxLogger logger)
        {
            _logger = logger;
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
        public abstract Task<IEnumerable<TEntity>> GetItemsAsync(Expression<Func<TEntity, bool>> filter = null);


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
        public abstract Task<TEntity> GetItemAsync(Expression<Func<TEntity, bool>> filter);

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
        public abstract Task<bool> DeleteItemsAsync(Expression<Func<TEntity, bool>> filter);




        /// <summary>
        /// Without recursive only direct children are loaded; a null filter is the default.
        /// </summary>
        public abstract Task<IEnumerable<TEntity>> GetItemsWithChildrenAsync(Expression<Func<TEntity, bool>> filter = null, bool recursive = false);

        /// <summary>
        /// Looks up the entity by id and fills in its children; recursive controls whether nested
        /// levels are loaded too.
        /// </summary>
        public abstract Task<TEntity> GetItemWithChildrenAsync(TEntityIdType id, bool recursive = false);

        /// <summary>
        /// Predicate-based single fetch including children, mirroring GetItemAsync with a filter.
        /// </summary>
        public abstract Task<TEntity> GetItemWithChildrenAsync(Expression<Func<TEntity, bool>> filter, bool recursive = false);

        /// <summary>
        /// No recursive flag, so how deep the update reaches is left to the implementation.
        /// </summary>
        public abstract Task<bool> UpdateItemWithChildrenAsync(TEntity item);

        /// <summary>
        /// Batch form of UpdateItemWithChildrenAsync, again without a recursive flag.
        /// </summary>
        public abstract Task<bool> UpdateItemsWithChildrenAsync(IEnumerable<TEntity> items);

        /// <summary>
        /// With recursive true, nested children are expected to be inserted as well, not only
        /// direct ones.
        /// </summary>
        public abstract Task<bool> InsertItemWithChildrenAsync(TEntity item, bool recursive = false);

        /// <summary>
        /// Insert-or-replace keyed on the entity's key, applied to the entity and its children.
        /// </summary>
        public abstract Task<bool> InsertOrReplaceItemWithChildrenAsync(TEntity item, bool recursive = false);

        /// <summary>
        /// Batch insert-or-replace including children.
        /// </summary>
        public abstract Task<bool> InsertOrReplaceItemsWithChildrenAsync(IEnumerable<TEntity> items, bool recursive = false);

        /// <summary>
        /// Batch insert including children.
        /// </summary>
        public abstract Task<bool> InsertItemsWithChildrenAsync(IEnumerable<TEntity> items, bool recursive = false);

        /// <summary>
        /// With recursive true, nested descendants are removed together with the entity.
        /// </summary>
        public abstract Task<bool> DeleteItemWithChildrenAsync(TEntity item, bool recursive = false);

        /// <summary>
        /// Batch form of deleting with children.
        /// </summary>
        public abstract Task<bool> DeleteItemsWithChildrenAsync(IEnumerable<TEntity> items, bool recursive = false);

        /// <summary>
        /// Deletes every match of the predicate along with its children, so a broad predicate can
        /// remove large subtrees.
        /// </summary>
        public abstract Task<bool> DeleteItemsWithChildrenAsync(Expression<Func<TEntity, bool>> filter, bool recursive = false);


    }


}
