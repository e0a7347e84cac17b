/*
 * Repository for entities that double as their own common interface and whose accessor can also
 * read, write and delete child records. Plain CRUD is inherited and goes through the base accessor
 * field. Each WithChildren method forwards to a second, wider-typed reference to the same
 * accessor, passing the recursive flag through unchanged. The class also implements the
 * children-aware accessor interface itself, so a repository can be handed wherever that interface
 * is expected.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading.Tasks;
using PageUpX.DataAccess.DataAccessor;
using PageUpX.DataAccess.Extensions;
using PageUpX.Core.Entities;

namespace PageUpX.DataAccess.Repository
{
    public class PuxSimpleIncludingChildrenRepositoryBase<TEntity, TEntityIdType>
    : PuxSimpleRepositoryBase<TEntity, TEntityIdType>, IPuxSimpleDataAccessorIncludingChildren<TEntity, TEntityIdType>
        where TEntity : IPuxEntity<TEntityIdType>
    {

        /// <summary>
        /// Holds the same instance the base constructor stores, typed as the children-aware
        /// interface because the base field is private and typed more narrowly; it is protected so
        /// subclasses can call child operations directly.
        /// </summary>
        protected new readonly IPuxSimpleDataAccessorIncludingChildren<TEntity, TEntityIdType> _puxDataAccess;

        /// <summary>
        /// The argument goes to the base constructor first, which requires the children-aware
        /// interface to convert to IPuxSimpleDataAccessor, and is then kept here.
        /// </summary>
        public PuxSimpleIncludingChildrenRepositoryBase(IPuxSimpleDataAccessorIncludingChildren<TEntity, TEntityIdType> puxDataAccess) : base(puxDataAccess)
        {
            _puxDataAccess = puxDataAccess;
        }


        /// <summary>
        /// Unlike the inherited methods these are not virtual, so a subclass can only hide them;
        /// recursive defaults to false in every overload that has it.
        /// </summary>
        public Task<IEnumerable<TEntity>> GetItemsWithChildrenAsync(Expression<Func<TEntity, bool>> filter = null, bool recursive = false)
        {
            return _puxDataAccess.GetItemsWithChildrenAsync(filter, recursive);
        }

        public Task<TEntity> GetItemWithChildrenAsync(TEntityIdType id, bool recursive = false)
        {
            return _puxDataAccess.GetItemWithChildrenAsync(id, recursive);
        }

        public Task<TEntity> GetItemWithChildrenAsync(Expression<Func<TEntity, bool>> filter, bool recursive = false)
        {
            return _puxDataAccess.GetItemWithChildrenAsync(filter, recursive);
        }

        /// <summary>
        /// The two update methods take no recursive flag, so how deep children are written is left
        /// entirely to the accessor.
        /// </summary>
        public Task<bool> UpdateItemWithChildrenAsync(TEntity item)
        {
            return _puxDataAccess.UpdateItemWithChildrenAsync(item);
        }

        public Task<bool> UpdateItemsWithChildrenAsync(IEnumerable<TEntity> items)
        {
            return _puxDataAccess.UpdateItemsWithChildrenAsync(items);
        }

        public Task<bool> InsertItemWithChildrenAsync(TEntity item, bool recursive = false)
        {
            return _puxDataAccess.InsertItemWithChildrenAsync(item, recursive);
        }

        public Task<bool> InsertOrReplaceItemWithChildrenAsync(TEntity item, bool recursive = false)
        {
            return _puxDataAccess.InsertOrReplaceItemWithChildrenAsync(item, recursive);
        }

        public Task<bool> InsertOrReplaceItemsWithChildrenAsync(IEnumerable<TEntity> items, bool recursive = false)
        {
            return _puxDataAccess.InsertOrReplaceItemsWithChildrenAsync(items, recursive);
        }

        public Task<bool> InsertItemsWithChildrenAsync(IEnumerable<TEntity> items, bool recursive = false)
        {
            return _puxDataAccess.InsertItemsWithChildrenAsync(items, recursive);
        }

        public Task<bool> DeleteItemWithChildrenAsync(TEntity item, bool recursive = false)
        {
            return _puxDataAccess.DeleteItemWithChildrenAsync(item, recursive);
        }

        public Task<bool> DeleteItemsWithChildrenAsync(IEnumerable<TEntity> items, bool recursive = false)
        {
            return _puxDataAccess.DeleteItemsWithChildrenAsync(items, recursive);
        }

        public Task<bool> DeleteItemsWithChildrenAsync(Expression<Func<TEntity, bool>> filter, bool recursive = false)
        {
            return _puxDataAccess.DeleteItemsWithChildrenAsync(filter, recursive);
        }



    }

    /// <summary>
    /// Base Repository that employs Long as the Entity Id Key Value Type
    /// </summary>
    /// <typeparam name="TEntity"></typeparam>
    public class PuxSimpleIncludingChildrenRepositoryBase<TEntity>
        : PuxSimpleIncludingChildrenRepositoryBase<TEntity, long>, IPuxSimpleDataAccessorIncludingChildren<TEntity>
        where TEntity : IPuxEntity
    {
        /// <summary>
        /// Fixes the id type to long; the two-argument accessor interface must convert to its
        /// long-keyed form for this call to compile.
        /// </summary>
        public PuxSimpleIncludingChildrenRepositoryBase(IPuxSimpleDataAccessorIncludingChildren<TEntity> puxDataAccess) : base(puxDataAccess)
        {

        }
    }
}
