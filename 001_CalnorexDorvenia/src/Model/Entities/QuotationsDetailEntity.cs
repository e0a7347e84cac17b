/*
 * Keeps only a DeleteAll flag for quotation details under a nullable long key; the copy
 * constructor takes that flag from any IQuotationsDetailEntity and leaves the key at its default.
 */
using Calnorex.Dorvenia.Model.Entities.Interfaces;

namespace Calnorex.Dorvenia.Model.Entities
{
    public class QuotationsDetailEntity : BaseEntity<long?>, IQuotationsDetailEntity
    {
        #region Constructors

        public QuotationsDetailEntity()
        {
        }

        private QuotationsDetailEntity(bool deleteAll)
        {
            DeleteAll = deleteAll;
        }

        public QuotationsDetailEntity(IQuotationsDetailEntity entity) : this(entity.DeleteAll)
        {
        }

        #endregion Constructors

        #region Properties

        public bool DeleteAll { get; set; }

        #endregion Properties
    }
}
