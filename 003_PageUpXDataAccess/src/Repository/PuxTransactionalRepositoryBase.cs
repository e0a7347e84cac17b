/*
 * Repository that adds transaction control on top of the forwarded CRUD calls of
 * PuxRepositoryBase. The base class and this class each keep a private reference to the same
 * accessor; only this one is typed as the transactional interface, and each transaction method
 * forwards to it unchanged.
 */
using System;
using PageUpX.Core.Entities;
using System.Linq.Expressions;
using PageUpX.DataAccess.DataAccessor;
using System.Threading.Tasks;

namespace PageUpX.DataAccess.Repository
{
    public class PuxTransactionalRepositoryBase<TEntity, TCommonInterface, TEntityIdType> :
        PuxRepositoryBase<TEntity, TCommonInterface, TEntityIdType>, 
        IPuxTransactionalRepository<TEntity, TCommonInterface, TEntityIdType>
        where TEntity : IPuxEntity<TEntityIdType>, TCommonInterface
        where TCommonInterface : IPuxEntity<TEntityIdType>
    {

        private readonly IPuxTransactionalDataAccessor<TEntity, TCommonInterface, TEntityIdType> _puxDataAccess;

        public PuxTransactionalRepositoryBase(IPuxTransactionalDataAccessor<TEntity, TCommonInterface, TEntityIdType> puxDataAccess) : base(puxDataAccess)
        {
            _puxDataAccess = puxDataAccess;
        }


        /// <summary>
        /// Returns a success flag together with a save point string from the accessor; that string
        /// is the kind of value RollBackTransactionAsync accepts.
        /// </summary>
        public Task<(bool success, string transactionSavePoint)> BeginTransactionAsync()
        {
            return _puxDataAccess.BeginTransactionAsync();
        }

        public Task<(bool success, string transactionSavePoint)> SaveTransactionPointAsync()
        {
            return _puxDataAccess.SaveTransactionPointAsync();
        }

        public Task<bool> CommitTransactionAsync()
        {
            return _puxDataAccess.CommitTransactionAsync();
        }

        /// <summary>
        /// A null save point, the default, is passed on as null; what the accessor rolls back to in
        /// that case is decided there.
        /// </summary>
        public Task<bool> RollBackTransactionAsync(string transactionSavePoint = null)
        {
            return _puxDataAccess.RollBackTransactionAsync(transactionSavePoint);
        }
    }

    /// <summary>
    /// Abstract Base Repository that employs Long as the Entity Id Key Value Type
    /// </summary>
    /// <typeparam name="TEntity"></typeparam>
    /// <typeparam name="TCommonInterface"></typeparam>
    public abstract class PuxTransactionalRepositoryBase<TEntity, TCommonInterface> :
        PuxTransactionalRepositoryBase<TEntity, TCommonInterface, long>,
        IPuxTransactionalRepository<TEntity, TCommonInterface>
        where TEntity : IPuxEntity, TCommonInterface
        where TCommonInterface : IPuxEntity
    {
        /// <summary>
        /// Abstract and long-keyed, unlike the concrete three-argument class above.
        /// </summary>
        public PuxTransactionalRepositoryBase(IPuxTransactionalDataAccessor<TEntity, TCommonInterface> puxDataAccess) : base(puxDataAccess)
        {

        }
    }

}
