/*
 * Adds transaction control to IPuxDataAccessor. Beginning a transaction and saving a point each
 * return a success flag with a save-point string, and that string can be passed back to
 * RollBackTransactionAsync.
 */
using PageUpX.Core.Entities;
using PageUpX.DataAccess.Accessor;
using System.Threading.Tasks;

namespace PageUpX.DataAccess.DataAccessor
{
    public interface IPuxTransactionalDataAccessor<TEntity, TCommonInterface, TEntityIdType> :
        IPuxDataAccessor<TEntity, TCommonInterface, TEntityIdType>
        where TEntity : IPuxEntity<TEntityIdType>, TCommonInterface
        where TCommonInterface : IPuxEntity<TEntityIdType>
    {
        Task<(bool success, string transactionSavePoint)> BeginTransactionAsync();
        
        Task<(bool success, string transactionSavePoint)> SaveTransactionPointAsync();
        
        Task<bool> CommitTransactionAsync();
        
        Task<bool> RollBackTransactionAsync(string transactionSavePoint = null);
    }
}
