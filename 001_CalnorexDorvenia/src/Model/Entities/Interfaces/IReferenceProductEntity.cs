/*
 * Product reference with its own long CalnorexId instead of IBaseEntity, so it has no UserId or
 * company fields. Type is a string, and both quantity bounds are nullable.
 */
using System;
using PageUpX.Core.Entities;

namespace Calnorex.Dorvenia.Model.Entities.Interfaces
{
    public interface IReferenceProductEntity : IPuxEntity<string>
    {
        long CalnorexId { get; set; }
        string Type { get; set; }
        string Name { get; set; }
        double? QuantityMini { get; set; }
        double? QuantityMax { get; set; }
        int Position { get; set; }
        bool ToDelete { get; set; }
        DateTime? UpdatedAt { get; set; }

    }
}
