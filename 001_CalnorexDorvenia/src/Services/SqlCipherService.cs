/*
 * Supplies the SQLite cipher key setter with a constant passphrase assigned once in the
 * constructor.
 */
using PageUpX.DataAccess.SQLite.Connection;

namespace Calnorex.Dorvenia.Services
{
    public class SqlCipherService : ISQLiteCipherKeySetter
    {
        public SqlCipherService() { 
            this.PassPhraseKey = "<sqlcipher-passphrase>";
        }
        public string PassPhraseKey { get; }
        public byte[] ByteKey { get; }
        public SQLiteCipherKeyType KeyType { get; }
    }
}
