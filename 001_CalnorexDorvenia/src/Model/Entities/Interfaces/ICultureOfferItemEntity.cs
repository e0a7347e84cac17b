/*
 * Offer item keyed by a long CalnorexId. Unlike most entities here, its ExpirationDate and
 * CompanyId are nullable, so code reading them must handle null. ActionIds and OfferCompanies are
 * settable id lists, and GroupId names the owning group as a string.
 */
using System;
using System.Collections.Generic;
using PageUpX.Core.Entities;

namespace Calnorex.Dorvenia.Model.Entities.Interfaces
{
    public interface ICultureOfferItemEntity : IBaseEntity<long>, IPuxEntity<string>
    {
        long TypeId { get; set; }
        string Title { get; set; }
        string Quantity { get; set; }
        string Price { get; set; }
        string Alert { get; set; }
        string Comments { get; set; }
        int Position { get; set; }
        DateTime? ExpirationDate { get; set; }
        DateTime UpdatedAt { get; set; }
        bool ToDelete { get; set; }
        IEnumerable<long> ActionIds { get; set; }
        string GroupId { get; set; }
        IEnumerable<long> OfferCompanies { get; set; }
        long? CompanyId { get; set; }
    }
}
