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
    /// Long-keyed simple accessor; it adds nothing beyond the fixed id type.
    /// </summary>
    public abstract class PuxSimpleDataAccessorBase<TEntity> : PuxSimpleDataAccessorBase<TEntity, long>, IPuxSimpleDataAccessor<TEntity>

        where TEntity : IPuxEntity
    {
        public PuxSimpleDataAccessorBase(IPuxLogger logger) : base(logger)
        {

        }

        

    }








    /// <summary>
    /// Accessor base with no DTO layer: filters and results use TEntity directly, and no IoC
    /// container is needed.
    /// </summary>
    public abstract class PuxSimpleDataAccessorBase<TEntity, TEntityIdType> : IPuxSimpleDataAccessor<TEntity, TEntityIdType>

        where TEntity :  IPuxEntity<TEntityIdType>
    {

        protected readonly IPuxLogger _logger;

        /// <summary>
        /// Only the logger is stored; it is not checked for null.
        /// </summary>
        public PuxSimpleDataAccessorBase(IPuxLogger logger)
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

    }


}
