using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Calnorex.Dorvenia.Model.Entities;
using Calnorex.Dorvenia.Repositories;
using Calnorex.Dorvenia.Repositories.Interfaces;
using PageUpX.Core.Log;
using PageUpX.DataAccess.FileLocator;
using PageUpX.DataAccess.SQLite;
using PageUpX.DataAccess.SQLite.Connection;
using Xunit;

namespace Calnorex.Dorvenia.Tests
{
    /// <summary>
    /// The app's contracts repository on the SQLite accessor, as the app registers them, on a
    /// temporary encrypted file.
    /// </summary>
    public class DataAccessTests
    {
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

        private static IContractsRepository Repository(CountingLogger logger)
        {
            var file = new TempFile();
            return new ContractsRepository(new SQLiteDataAccessor<ContractsEntity>(logger, file, file));
        }

        [Fact]
        public async Task AFailingWriteAnswersFalse()
        {
            var logger = new CountingLogger();
            var repository = Repository(logger);
            Assert.True(await repository.InsertItemAsync(new ContractsEntity { DisplayDirection = true }));

            Assert.False(await repository.UpdateItemAsync(new ContractsEntity { Id = 9 }));
            Assert.True((await repository.GetItemsAsync()).Single().DisplayDirection);
            Assert.Equal(1, logger.Errors);
        }

        [Fact]
        public async Task ATableEmptiedWhileItIsReadAndWrittenFailsNoCall()
        {
            var logger = new CountingLogger();
            var repository = Repository(logger);

            // As a contracts sync empties the table (drop and create again) while a page reads it
            // and another load writes.
            await Task.WhenAll(Enumerable.Range(0, 300).Select(i => Task.Run(() => (i % 3) switch
            {
                0 => repository.DropAsync(recreate: true),
                1 => repository.InsertItemAsync(new ContractsEntity { DisplayDirection = true }),
                _ => repository.GetItemsAsync().ContinueWith(_ => true),
            })));
            Assert.Equal(0, logger.Errors);
        }
    }
}
