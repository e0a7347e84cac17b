/*
 * Keeps two flags for the offers list, a DeleteAll flag and whether the direction is visible,
 * under a nullable long key.
 */
using Calnorex.Dorvenia.Model.Entities.Interfaces;

namespace Calnorex.Dorvenia.Model.Entities
{
    public class OffersEntity : BaseEntity<long?>, IOffersEntity
    {
        #region Constructors

        public OffersEntity()
        {
        }

        private OffersEntity(bool deleteAll, bool isDirectionVisible)
        {
            DeleteAll = deleteAll;
            IsDirectionVisible = isDirectionVisible;
        }

        /// <summary>
        /// Copies only the two flags; the key stays at its default.
        /// </summary>
        public OffersEntity(IOffersEntity entity) : this(entity.DeleteAll, entity.IsDirectionVisible)
        {
        }

        #endregion Constructors

        #region Properties

        public bool DeleteAll { get; set; }
        public bool IsDirectionVisible { get; set; }

        #endregion Properties
    }
}
