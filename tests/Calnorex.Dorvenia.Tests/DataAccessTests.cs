using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using PageUpX.Core.Entities;
using PageUpX.Core.Log;
using PageUpX.DataAccess.FileLocator;
using PageUpX.DataAccess.Repository;
using PageUpX.DataAccess.SQLite;
using PageUpX.DataAccess.SQLite.Connection;
using SQLite;
using Xunit;

namespace Calnorex.Dorvenia.Tests
{
    /// <summary>
    /// 003's repository base on the SQLite accessor, on a temporary encrypted file.
    /// </summary>
    public class DataAccessTests
    {
        public class Row : IPuxEntity
        {
            [PrimaryKey]
            public long Id { get; set; }

            public string Name { get; set; }
        }

        private class RowRepository : PuxSimpleRepositoryBase<Row>
        {
            public RowRepository(SQLiteDataAccessor<Row> accessor) : base(accessor)
            {
            }
        }

        private class TempFile : IDbFileLocator, ISQLiteCipherKeySetter
        {
            public string DbFileName => "test.db";
            public string DirectoryPath { get; } = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            public string FullPath => Path.Combine(DirectoryPath, DbFileName);
            public string PassPhraseKey => "test-key";
            public byte[] ByteKey => null;
            public SQLiteCipherKeyType KeyType => SQLiteCipherKeyType.PassPhrase;
        }

        private class CountingLogger : IPuxLogger
        {
            public int Errors;


            public void Debug(string info = null, Exception ex = null, string callingMethod = "", string callerFilePath = "", int callerLineNumber = -1, params object[] parameters) { }
            public void Info(string info = null, string callingMethod = "", string callerFilePath = "", int callerLineNumber = -1, params object[] parameters) { }
            public void Warning(string info = null, string callingMethod = "", string callerFilePath = "", int callerLineNumber = -1, params object[] parameters) { }
            public void Error(string info = "", Exception ex = null, string callingMethod = "", string callerFilePath = "", int callerLineNumber = -1, params object[] parameters) => System.Threading.Interlocked.Increment(ref Errors);
            public void Fatal(string info = null, Exception ex = null, string callingMethod = "", string callerFilePath = "", int callerLineNumber = -1, params object[] parameters) { }
        }

        [Fact]
        public async Task RepositoryStoresReadsUpdatesAndDeletesRows()
        {
            var file = new TempFile();
            var repository = new RowRepository(new SQLiteDataAccessor<Row>(new CountingLogger(), file, file));

            Assert.True(await repository.InsertItemsAsync(new[] { new Row { Id = 1, Name = "blé" }, new Row { Id = 2, Name = "orge" } }));
            Assert.Equal("orge", (await repository.GetItemsAsync(x => x.Name.StartsWith("o"))).Single().Name);
            Assert.True(await repository.UpdateItemAsync(new Row { Id = 1, Name = "colza" }));
            Assert.True(await repository.DeleteItemAsync(new Row { Id = 2 }));

            Assert.Equal(new[] { "colza" }, (await repository.GetItemsAsync()).Select(x => x.Name));
            Assert.NotEqual("SQLite format 3", System.Text.Encoding.ASCII.GetString(File.ReadAllBytes(file.FullPath), 0, 15));
        }

        [Fact]
        public async Task WritesThatBreakTheTableAnswerFalse()
        {
            var file = new TempFile();
            var repository = new RowRepository(new SQLiteDataAccessor<Row>(new CountingLogger(), file, file));
            Assert.True(await repository.InsertItemAsync(new Row { Id = 1, Name = "blé" }));

            Assert.False(await repository.InsertItemAsync(new Row { Id = 1, Name = "maïs" }));
            Assert.False(await repository.UpdateItemAsync(new Row { Id = 9, Name = "maïs" }));
            Assert.Equal("blé", (await repository.GetItemAsync(1)).Name);
        }

        [Fact]
        public async Task ATableEmptiedWhileItIsReadAndWrittenFailsNoCall()
        {
            var file = new TempFile();
            var logger = new CountingLogger();
            var repository = new RowRepository(new SQLiteDataAccessor<Row>(logger, file, file));

            // As a sync empties a table (drop and create again) while a page reads it and another load writes.
            await Task.WhenAll(Enumerable.Range(0, 300).Select(i => Task.Run(() => (i % 3) switch
            {
                0 => repository.DropAsync(recreate: true),
                1 => repository.InsertOrReplaceItemAsync(new Row { Id = i, Name = "blé" }),
                _ => repository.GetItemsAsync().ContinueWith(_ => true),
            })));
            Assert.Equal(0, logger.Errors);
        }
    }
}
