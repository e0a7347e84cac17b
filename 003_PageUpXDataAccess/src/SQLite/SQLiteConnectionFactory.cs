using System.Collections.Concurrent;
using PageUpX.DataAccess.FileLocator;
using SQLite;

namespace PageUpX.DataAccess.FileLocator
{
    /// <summary>
    /// Tells where the database file lives.
    /// </summary>
    public interface IDbFileLocator
    {
        string DbFileName { get; }

        string DirectoryPath { get; }

        string FullPath { get; }
    }
}

namespace PageUpX.DataAccess.SQLite.Connection
{
    /// <summary>
    /// Which of the key setter's values encrypts the database.
    /// </summary>
    public enum SQLiteCipherKeyType
    {
        PassPhrase,
        ByteKey
    }

    /// <summary>
    /// Gives the cipher key of the database file.
    /// </summary>
    public interface ISQLiteCipherKeySetter
    {
        string PassPhraseKey { get; }

        byte[] ByteKey { get; }

        SQLiteCipherKeyType KeyType { get; }
    }

    /// <summary>
    /// Opens one shared connection per database file, on the SQLite3 Multiple Ciphers build so that
    /// the cipher key encrypts the file.
    /// </summary>
    public static class SQLiteConnectionFactory
    {
        private static readonly ConcurrentDictionary<string, SQLiteAsyncConnection> _connections = new ConcurrentDictionary<string, SQLiteAsyncConnection>();

        static SQLiteConnectionFactory()
        {
            // sqlite-net sets its own provider the first time a connection is made; the cipher
            // build is set after it so that it is the one used.
            new SQLiteConnection(":memory:").Close();
            SQLitePCL.raw.SetProvider(new SQLitePCL.SQLite3Provider_sqlite3mc());
        }

        /// <summary>
        /// The connection of the file that <paramref name="locator"/> gives, keyed with
        /// <paramref name="keySetter"/> when there is one.
        /// </summary>
        public static SQLiteAsyncConnection Get(IDbFileLocator locator, ISQLiteCipherKeySetter keySetter)
        {
            return _connections.GetOrAdd(locator.FullPath, path =>
            {
                System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(path));
                object key = keySetter == null ? null
                    : keySetter.KeyType == SQLiteCipherKeyType.ByteKey ? keySetter.ByteKey : (object)keySetter.PassPhraseKey;
                // Without FullMutex, sqlite-net runs one call at a time on the connection, so a
                // table is never dropped under another call's statement.
                var flags = SQLiteOpenFlags.ReadWrite | SQLiteOpenFlags.Create;
                return new SQLiteAsyncConnection(new SQLiteConnectionString(path, flags, true, key));
            });
        }

        /// <summary>
        /// Closes the connection of a file, so that the file can be deleted or reopened.
        /// </summary>
        public static void Close(string path)
        {
            if (_connections.TryRemove(path, out var connection))
                connection.CloseAsync().Wait();
        }
    }
}
