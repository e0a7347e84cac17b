/*
 * Stores a link from one item of a parent form element to one item of a child form element, with
 * secondary and default-value flags. The parent ids come from the caller and the rest from the
 * source entity.
 */
using Calnorex.Dorvenia.Model.Entities.Interfaces;

namespace Calnorex.Dorvenia.Model.Entities
{
    public class CeretraceFormChildAssociationEntity : BaseEntity<string>, ICeretraceFormChildAssociationEntity
    {
        #region CTOR

        public CeretraceFormChildAssociationEntity()
        {
        }

        /// <summary>
        /// All four ids form CalnorexId, which then ends the key. Parent "7", item 3, child "8" and
        /// item 9 give "7_3_8_9", so the same link copied twice gets the same key.
        /// </summary>
        private CeretraceFormChildAssociationEntity(string parentFormElementId, long parentFormElementItemId, string childFormElementId, long childFormElementItemId, bool isSecondary, bool isDefaultValue) : base($"{parentFormElementId}_{parentFormElementItemId}_{childFormElementId}_{childFormElementItemId}")
        {
            ChildFormElementId = childFormElementId;
            ChildFormElementItemId = childFormElementItemId;
            IsSecondary = isSecondary;
            ParentFormElementId = parentFormElementId;
            ParentFormElementItemId = parentFormElementItemId;
            IsDefaultValue = isDefaultValue;
        }

        public CeretraceFormChildAssociationEntity(string parentFormElementId, long parentFormElementItemId, ICeretraceFormChildAssociationEntity entity):this( parentFormElementId,  parentFormElementItemId,  entity.ChildFormElementId,  entity.ChildFormElementItemId,  entity.IsSecondary,  entity.IsDefaultValue)
        {
        }
        public string ParentFormElementId { get; set; }
        public long ParentFormElementItemId { get; set; }
        public string ChildFormElementId { get; set; }
        public long ChildFormElementItemId { get; set; }
        public bool IsSecondary { get; set; }
        public bool IsDefaultValue { get; set; }
        #endregion
    }
}
