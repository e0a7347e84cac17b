/*
 * Stores a form element that belongs to one parent record and step, copied from an
 * ICeretraceFormElementEntity. Depending on the constructor, its child items come either as
 * downloaded DTOs or as view wrappers, and neither collection is stored.
 */
using ReactiveUI;
using Calnorex.Dorvenia.Model.DTOs.Down;
using Calnorex.Dorvenia.Model.Entities.Base;
using Calnorex.Dorvenia.Model.Entities.Interfaces;
using System.Collections.Generic;
using Calnorex.Dorvenia.Model.EntityWrappers;

namespace Calnorex.Dorvenia.Model.Entities
{
    public class CeretraceFormElementEntity : BaseFormElementEntity<string>, ICeretraceFormElementEntity
    {
        #region CTOR

        public CeretraceFormElementEntity()
        {
        }

        /// <summary>
        /// The base receives the source and "{bLCalnorexId}_{entity.CalnorexId}", so 12 and "A"
        /// give "12_A"; ItemWrappers stays null.
        /// </summary>
        public CeretraceFormElementEntity(long bLCalnorexId, int stepNumber,  ICeretraceFormElementEntity entity, IEnumerable<CeretraceFormElementItemDownDto> items) : base(entity, $"{bLCalnorexId}_{entity.CalnorexId}")
        {
            CeretraceCalnorexId = bLCalnorexId;
            Items = items;
            ReferenceType = entity.ReferenceType;
            StepNumber = stepNumber;
        }
        /// <summary>
        /// Same as above but fills ItemWrappers, leaving Items null.
        /// </summary>
        public CeretraceFormElementEntity(long bLCalnorexId, int stepNumber, ICeretraceFormElementEntity entity, IEnumerable<FormViewItemWrapper> itemWrappers) : base(entity, $"{bLCalnorexId}_{entity.CalnorexId}")
        {
            CeretraceCalnorexId = bLCalnorexId;
            ItemWrappers = itemWrappers;
            ReferenceType = entity.ReferenceType;
            StepNumber = stepNumber;
        }

        public long CeretraceCalnorexId { get; set; }
        public string ReferenceType { get; set; }
        public int StepNumber { get; set; }

        [SQLite.Ignore]
        public IEnumerable<CeretraceFormElementItemDownDto> Items { get; set; }
        [SQLite.Ignore]
        public IEnumerable<FormViewItemWrapper> ItemWrappers { get; set; }
        #endregion
    }
}
