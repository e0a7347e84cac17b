/*
 * Adds to IPuxRepository the same four transaction operations as IPuxTransactionalDataAccessor,
 * with save points passed as strings and an optional save point for rollback. As in
 * IPuxRepository, TCommonInterface stays unconstrained.
 */
using PageUpX.Core.Entities;
using System.Threading.Tasks;

namespace PageUpX.DataAccess.Repository
{
    public interface IPuxTransactionalRepository<TEntity, TCommonInterface, TEntityIdType> : IPuxRepository<TEntity, TCommonInterface, TEntityIdType>
        where TEntity : IPuxEntity<TEntityIdType>, TCommonInterface
    {
        Task<(bool success, string transactionSavePoint)> BeginTransactionAsync();
        Task<(bool success, string transactionSavePoint)> SaveTransactionPointAsync();
        Task<bool> CommitTransactionAsync();
        Task<bool> RollBackTransactionAsync(string transactionSavePoint = null);
    }
}
