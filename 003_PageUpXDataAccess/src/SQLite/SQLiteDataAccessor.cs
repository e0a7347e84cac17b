using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using PageUpX.Core.Entities;
using PageUpX.Core.Log;
using PageUpX.DataAccess.DataAccessor;
using PageUpX.DataAccess.FileLocator;
using PageUpX.DataAccess.SQLite.Connection;
using SQLite;

namespace PageUpX.DataAccess.SQLite
{
    /// <summary>
    /// Stores one entity type in a table of the SQLite file that the locator gives. Filters run on
    /// the rows read, so they may use members that are not columns. A failing write is logged and
    /// answers false.
    /// </summary>
    public class SQLiteDataAccessor<TEntity, TEntityIdType> : PuxSimpleDataAccessorBase<TEntity, TEntityIdType>
        where TEntity : class, IPuxEntity<TEntityIdType>, new()
    {
        private static readonly ConcurrentDictionary<string, Task> _tables = new ConcurrentDictionary<string, Task>();
        private readonly IDbFileLocator _fileLocator;
        private readonly ISQLiteCipherKeySetter _keySetter;

        public SQLiteDataAccessor(IPuxLogger logger, IDbFileLocator fileLocator, ISQLiteCipherKeySetter keySetter = null) : base(logger)
        {
            _fileLocator = fileLocator;
            _keySetter = keySetter;
        }

        /// <summary>
        /// Where the entity's table is noted as made in this file.
        /// </summary>
        private string TableKey => _fileLocator.FullPath + "|" + typeof(TEntity).FullName;

        /// <summary>
        /// The connection, once the entity's table exists in the file.
        /// </summary>
        private async Task<SQLiteAsyncConnection> Connection()
        {
            var connection = SQLiteConnectionFactory.Get(_fileLocator, _keySetter);
            var table = _tables.GetOrAdd(TableKey, _ => connection.CreateTableAsync<TEntity>());
            try
            {
                await table;
            }
            catch
            {
                _tables.TryRemove(TableKey, out _);
                throw;
            }
            return connection;
        }

        private async Task<bool> Write(Func<SQLiteAsyncConnection, Task> action, string operation)
        {
            try
            {
                await action(await Connection());
                return true;
            }
            catch (Exception ex)
            {
                _logger.Error($"{operation} {typeof(TEntity).Name}", ex);
                return false;
            }
        }

        private Task<bool> WriteAll(IEnumerable<TEntity> items, Action<SQLiteConnection, TEntity> action, string operation)
        {
            var list = items?.ToList() ?? new List<TEntity>();
            return Write(connection => connection.RunInTransactionAsync(c => list.ForEach(x => action(c, x))), operation);
        }

        /// <summary>
        /// One call on the connection, so that no other call runs between the drop and the new
        /// table: with <paramref name="recreate"/> no reader finds the table missing.
        /// </summary>
        public override Task<bool> DropAsync(bool recreate = false)
            => Write(connection => connection.RunInTransactionAsync(c =>
            {
                c.DropTable<TEntity>();
                if (recreate)
                    c.CreateTable<TEntity>();
                else
                    _tables.TryRemove(TableKey, out _);
            }), nameof(DropAsync));

        public override async Task<IEnumerable<TEntity>> GetItemsAsync(Expression<Func<TEntity, bool>> filter = null)
        {
            try
            {
                var items = await (await Connection()).Table<TEntity>().ToListAsync();
                return filter == null ? items : items.Where(filter.Compile()).ToList();
            }
            catch (Exception ex)
            {
                _logger.Error($"{nameof(GetItemsAsync)} {typeof(TEntity).Name}", ex);
                return Enumerable.Empty<TEntity>();
            }
        }

        public override async Task<TEntity> GetItemAsync(TEntityIdType id)
        {
            try
            {
                return await (await Connection()).FindAsync<TEntity>(id);
            }
            catch (Exception ex)
            {
                _logger.Error($"{nameof(GetItemAsync)} {typeof(TEntity).Name}", ex);
                return null;
            }
        }

        public override async Task<TEntity> GetItemAsync(Expression<Func<TEntity, bool>> filter)
            => (await GetItemsAsync(filter)).FirstOrDefault();

        public override Task<bool> UpdateItemAsync(TEntity item)
            => Write(async connection =>
            {
                if (await connection.UpdateAsync(item) == 0)
                    throw new InvalidOperationException($"No row with id {item.Id} to update.");
            }, nameof(UpdateItemAsync));

        public override Task<bool> UpdateItemsAsync(IEnumerable<TEntity> items)
            => WriteAll(items, (c, x) => c.Update(x), nameof(UpdateItemsAsync));

        public override Task<bool> InsertItemAsync(TEntity item)
            => Write(connection => connection.InsertAsync(item), nameof(InsertItemAsync));

        public override Task<bool> InsertOrReplaceItemAsync(TEntity item)
            => Write(connection => connection.InsertOrReplaceAsync(item), nameof(InsertOrReplaceItemAsync));

        public override Task<bool> InsertOrReplaceItemsAsync(IEnumerable<TEntity> items)
            => WriteAll(items, (c, x) => c.InsertOrReplace(x), nameof(InsertOrReplaceItemsAsync));

        public override Task<bool> InsertItemsAsync(IEnumerable<TEntity> items)
            => WriteAll(items, (c, x) => c.Insert(x), nameof(InsertItemsAsync));

        public override Task<bool> DeleteItemAsync(TEntity item)
            => Write(connection => connection.DeleteAsync(item), nameof(DeleteItemAsync));

        public override Task<bool> DeleteItemsAsync(IEnumerable<TEntity> items)
            => WriteAll(items, (c, x) => c.Delete(x), nameof(DeleteItemsAsync));

        public override async Task<bool> DeleteItemsAsync(Expression<Func<TEntity, bool>> filter)
            => await DeleteItemsAsync(await GetItemsAsync(filter));
    }

    /// <summary>
    /// SQLite accessor of an entity keyed by a long.
    /// </summary>
    public class SQLiteDataAccessor<TEntity> : SQLiteDataAccessor<TEntity, long>, IPuxSimpleDataAccessor<TEntity>
        where TEntity : class, IPuxEntity, new()
    {
        public SQLiteDataAccessor(IPuxLogger logger, IDbFileLocator fileLocator, ISQLiteCipherKeySetter keySetter = null) : base(logger, fileLocator, keySetter)
        {
        }
    }
}
