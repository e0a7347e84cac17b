/*
 * Stores a record with a name, description, deferred-availability flag and harvest year, copied
 * from an ICeretraceEntity under a remote id chosen by the caller.
 */
using Calnorex.Dorvenia.Model.Entities.Interfaces;
using System;

namespace Calnorex.Dorvenia.Model.Entities
{
    public class CeretraceEntity : BaseEntity<long>, ICeretraceEntity
    {
        #region CTOR

        public CeretraceEntity()
        {
        }

        private CeretraceEntity(string name, string description,bool isDefferedAvailable, long calnorexId, int harvestYear) : base(calnorexId)
        {
            Name = name;
            Description = description;
            IsDefferedAvailable = isDefferedAvailable;
            CalnorexId = calnorexId;
            // Local time at construction, not taken from the source.
            CreatedAt = DateTime.Now;
            HarvestYear = harvestYear;
        }

        /// <summary>
        /// The harvestYear argument replaces the source's HarvestYear set by the chained
        /// constructor, and SynchedDate starts out null.
        /// </summary>
        public CeretraceEntity(long calnorexId, int harvestYear, ICeretraceEntity entity) : this(entity.Name, entity.Description, entity.IsDefferedAvailable, calnorexId, entity.HarvestYear)
        {
            HarvestYear = harvestYear;
            SynchedDate = null;
        }

        public string Name { get; set; }
        public string Description { get; set; }
        public bool IsDefferedAvailable { get; set; }
        /// <summary>
        /// Declared again here, so it hides the inherited CalnorexId. The two constructors above set
        /// the base one through base(calnorexId) and this one by direct assignment.
        /// </summary>
        public long CalnorexId { get; set; }
        public int HarvestYear { get; set; }
        public DateTime CreatedAt { get; set; }
        public DateTime? SynchedDate { get; set; }
        #endregion
    }
}
