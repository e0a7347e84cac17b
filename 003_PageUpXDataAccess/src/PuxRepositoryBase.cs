/*
 * Repository base that holds one data accessor and forwards each drop and CRUD call to it
 * unchanged. It returns the accessor's task without awaiting it, so results, false returns and
 * exceptions come straight from the accessor. Every method is virtual, so a derived repository can
 * add checks or logic around a single operation while the others keep forwarding. The long-keyed
 * subclass only narrows the constructor argument.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using PageUpX.Core.Entities;
using System.Threading.Tasks;
using PageUpX.DataAccess.Accessor;

namespace PageUpX.DataAccess
{
    public abstract class PuxRepositoryBase<TEntity, TCommonInterface, TEntityIdType>
        : IPuxRepository<TEntity, TCommonInterface, TEntityIdType>
        where TEntity : IPuxEntity<TEntityIdType>, TCommonInterface
        where TCommonInterface : IPuxEntity<TEntityIdType>
    {
        /// <summary>
        /// Set once in the constructor and not checked for null, so a null accessor surfaces as a
        /// NullReferenceException on the first forwarded call. Because it is private, derived
        /// classes that need a wider accessor type keep their own typed reference to the same
        /// instance.
        /// </summary>
        private readonly IPuxDataAccessor<TEntity, TCommonInterface, TEntityIdType> _puxDataAccess;

        protected PuxRepositoryBase(IPuxDataAccessor<TEntity, TCommonInterface, TEntityIdType> puxDataAccess)
        {
            _puxDataAccess = puxDataAccess;
        }

        public virtual Task<bool> DropAsync(bool recreate = false)
        {
            return _puxDataAccess.DropAsync(recreate);
        }

        /// <summary>
        /// A null filter is passed on as null rather than replaced by an always-true predicate, so
        /// the accessor alone decides what an absent filter returns.
        /// </summary>
        public virtual Task<IEnumerable<TEntity>> GetItemsAsync(Expression<Func<TCommonInterface, bool>> filter = null)
        {
            return _puxDataAccess.GetItemsAsync(filter);
        }

        public virtual Task<TEntity> GetItemAsync(TEntityIdType id)
        {
            return _puxDataAccess.GetItemAsync(id);
        }

        public virtual Task<TEntity> GetItemAsync(Expression<Func<TCommonInterface, bool>> filter)
        {
            return _puxDataAccess.GetItemAsync(filter);
        }

        public virtual Task<bool> UpdateItemAsync(TEntity item)
        {
            return _puxDataAccess.UpdateItemAsync(item);
        }

        public virtual Task<bool> UpdateItemsAsync(IEnumerable<TEntity> items)
        {
            return _puxDataAccess.UpdateItemsAsync(items);
        }

        public virtual Task<bool> InsertItemAsync(TEntity item)
        {
            return _puxDataAccess.InsertItemAsync(item);
        }

        public virtual Task<bool> InsertOrReplaceItemAsync(TEntity item)
        {
            return _puxDataAccess.InsertOrReplaceItemAsync(item);
        }

        public virtual Task<bool> InsertOrReplaceItemsAsync(IEnumerable<TEntity> items)
        {
            return _puxDataAccess.InsertOrReplaceItemsAsync(items);
        }

        public virtual Task<bool> InsertItemsAsync(IEnumerable<TEntity> items)
        {
            return _puxDataAccess.InsertItemsAsync(items);
        }

        public virtual Task<bool> DeleteItemAsync(TEntity item)
        {
            return _puxDataAccess.DeleteItemAsync(item);
        }

        public virtual Task<bool> DeleteItemsAsync(IEnumerable<TEntity> items)
        {
            return _puxDataAccess.DeleteItemsAsync(items);
        }
      
        public virtual Task<bool> DeleteItemsAsync(Expression<Func<TCommonInterface, bool>> filter)
        {
            return _puxDataAccess.DeleteItemsAsync(filter);
        }

    }


    /// <summary>
    /// Abstract Base Repository that employs Long as the Entity Id Key Value Type
    /// </summary>
    /// <typeparam name="TEntity"></typeparam>
    /// <typeparam name="TCommonInterface"></typeparam>
    public abstract class PuxRepositoryBase<TEntity, TCommonInterface> : PuxRepositoryBase<TEntity, TCommonInterface, long>, IPuxRepository<TEntity, TCommonInterface>
        where TEntity : IPuxEntity, TCommonInterface
        where TCommonInterface : IPuxEntity
    {
        /// <summary>
        /// Compiles only because IPuxDataAccessor with two type arguments converts to the
        /// three-argument form with long ids, so the same instance reaches the base field.
        /// </summary>
        public PuxRepositoryBase(IPuxDataAccessor<TEntity, TCommonInterface> puxDataAccess) : base(puxDataAccess)
        {

        }
    }
}
