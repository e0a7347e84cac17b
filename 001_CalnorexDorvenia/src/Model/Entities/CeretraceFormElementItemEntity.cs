/*
 * Stores one item of a form element, copied from an ICeretraceFormElementItemEntity together with
 * its parent ids and the child associations received alongside it.
 */
using Calnorex.Dorvenia.Model.DTOs.Down;
using Calnorex.Dorvenia.Model.Entities.Base;
using Calnorex.Dorvenia.Model.Entities.Interfaces;
using System.Collections.Generic;

namespace Calnorex.Dorvenia.Model.Entities
{
    public class CeretraceFormElementItemEntity : BaseFormElementItemEntity, ICeretraceFormElementItemEntity
    {
        #region CTOR

        public CeretraceFormElementItemEntity()
        {
        }

        /// <summary>
        /// parentId goes to the base class; ParentCalnorexId keeps the parent's remote id
        /// separately.
        /// </summary>
        public CeretraceFormElementItemEntity(string parentId, string parentCalnorexId, ICeretraceFormElementItemEntity entity, IEnumerable<ChildAssociationDownDto> childAssociations) : base(entity, parentId)
        {
            IsSecondary = entity.IsSecondary;
            ChildAssociations = childAssociations;
            ParentCalnorexId = parentCalnorexId;
        }
        public string ParentCalnorexId { get; set; }
        public bool IsSecondary { get; set; }
        /// <summary>
        /// Not a column, so the associations are held only in memory and are not saved with the
        /// item.
        /// </summary>
        [SQLite.Ignore]
        public IEnumerable<ChildAssociationDownDto> ChildAssociations { get; set; }
        #endregion
    }
}
