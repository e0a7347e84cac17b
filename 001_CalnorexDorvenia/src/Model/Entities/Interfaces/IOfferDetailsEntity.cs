/*
 * Offer details with a nullable quantity, quantity bounds, expiry and ModificationStep. CalnorexId
 * is declared again although IBaseEntity<long> already declares it with the same type, so one
 * public long CalnorexId on an implementing class satisfies both.
 */
using System;
using PageUpX.Core.Entities;

namespace Calnorex.Dorvenia.Model.Entities.Interfaces
{
    public interface IOfferDetailsEntity : IBaseEntity<long>, IPuxEntity<string>
    {
        long CalnorexId { get; set; }
        long TypeId { get; set; }
        string Name { get; set; }
        string Description { get; set; }
        string QualityDescription { get; set; }
        double? Quantity { get; set; }
        double? QuantityMini { get; set; }
        double? QuantityMaxi { get; set; }
        bool HaveSurfaceRendement { get; set; }
        DateTime? ExpirationDate { get; set; }
        bool IsDefferedAvailable { get; set; }
        double? ModificationStep { get; set; }
    }
}
