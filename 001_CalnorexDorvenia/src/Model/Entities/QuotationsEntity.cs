/*
 * Holds a DiffTime text under its own auto-incremented SQLite key, which sqlite-net fills in when
 * the row is inserted.
 */
using Calnorex.Dorvenia.Model.Entities.Interfaces;
using SQLite;

namespace Calnorex.Dorvenia.Model.Entities
{
    public class QuotationsEntity : IQuotationsEntity
    {
        #region Properties

        [PrimaryKey, AutoIncrement]
        public long Id { get; set; }

        public string DiffTime { get; set; }

        #endregion Properties

        #region Constructors

        public QuotationsEntity()
        {
        }

        #endregion Constructors
    }
}
