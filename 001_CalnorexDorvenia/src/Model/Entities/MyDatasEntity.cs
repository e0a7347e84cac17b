/*
 * Stores a DeleteAll flag and an update time under a nullable long key, with a card list that is
 * not mapped to a column.
 */
using Calnorex.Dorvenia.Model.Entities.Interfaces;
using System;
using System.Collections.Generic;

namespace Calnorex.Dorvenia.Model.Entities
{
    public class MyDatasEntity : BaseEntity<long?>, IMyDatasEntity
    {
        #region Constructors

        public MyDatasEntity()
        {
        }

        private MyDatasEntity(bool deleteAll, DateTime updatedAt)
        {
            DeleteAll = deleteAll;
            UpdatedAt = updatedAt;
        }

        /// <summary>
        /// Copies only DeleteAll and UpdatedAt; the key and Cards keep their defaults.
        /// </summary>
        public MyDatasEntity(IMyDatasEntity entity) : this(entity.DeleteAll, entity.UpdatedAt)
        {
        }

        #endregion Constructors

        #region Properties

        public bool DeleteAll { get; set; }
        public DateTime UpdatedAt { get; set; }
        [SQLite.Ignore]
        public IEnumerable<CardEntity> Cards { get; set; }
        #endregion Properties
    }
}
