/*
 * Describes one offer's details, keyed by its Calnorex id, with quantity bounds, a modification
 * step and two read-only display helpers derived from them. The interface copy constructor sends
 * every field through the private constructor. The two-argument constructor sets only the key and
 * TypeId and leaves the rest at their defaults.
 */
using Calnorex.Dorvenia.Model.Entities.Interfaces;
using System;

namespace Calnorex.Dorvenia.Model.Entities
{
    public class OfferDetailsEntity : BaseEntity<long>, IOfferDetailsEntity
    {
        #region Constructors

        public OfferDetailsEntity()
        {
        }

        public OfferDetailsEntity(long calnorexId, long typeId) : base(calnorexId)
        {
            TypeId = typeId;
        }

        private OfferDetailsEntity(long calnorexId, long typeId, string name, string description, string qualityDescription, double? quantity, double? quantityMini, double? quantityMaxi, bool haveSurfaceRendement, DateTime? expirationDate, bool isAvailableOffline, double? modificationStep) : base(calnorexId)
        {
            TypeId = typeId;
            Name = name;
            Description = description;
            QualityDescription = qualityDescription;
            Quantity = quantity;
            QuantityMini = quantityMini;
            QuantityMaxi = quantityMaxi;
            HaveSurfaceRendement = haveSurfaceRendement;
            ExpirationDate = expirationDate;
            // Fed from the source's IsDefferedAvailable through the isAvailableOffline parameter.
            IsDefferedAvailable = isAvailableOffline;
            ModificationStep = modificationStep;
        }

        public OfferDetailsEntity(IOfferDetailsEntity entity) : this(entity.CalnorexId, entity.TypeId, entity.Name, entity.Description, entity.QualityDescription, entity.Quantity, entity.QuantityMini, entity.QuantityMaxi, entity.HaveSurfaceRendement, entity.ExpirationDate, entity.IsDefferedAvailable, entity.ModificationStep)
        {
        }

        #endregion Constructors

        #region Properties

        public long TypeId { get; set; }

        public string Name { get; set; }

        public string Description { get; set; }

        public string QualityDescription { get; set; }

        public double? Quantity { get; set; }

        public double? QuantityMini { get; set; }

        public double? QuantityMaxi { get; set; }

        public bool HaveSurfaceRendement { get; set; }

        public DateTime? ExpirationDate { get; set; }

        public bool IsDefferedAvailable { get; set; }

        public double? ModificationStep { get; set; }

        /// <summary>
        /// False when ModificationStep is null, zero or negative, because GetValueOrDefault turns
        /// null into 0; a step of 0.5 makes it true.
        /// </summary>
        public bool IsModificationStepVisible => ModificationStep.GetValueOrDefault() > 0;

        /// <summary>
        /// For a QuantityMaxi of 30 this gives "Max : 30T", and for null an empty string; the
        /// number is formatted with the current culture, so 12.5 may show with a comma.
        /// </summary>
        public string FormattedQuantityMaxi => QuantityMaxi.HasValue ? $"Max : {QuantityMaxi}T" : string.Empty;

        #endregion Properties
    }
}
