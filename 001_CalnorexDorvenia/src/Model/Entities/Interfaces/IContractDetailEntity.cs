/*
 * Contract detail line keyed by a long CalnorexId. Quantity, Price and ExpirationDate are strings,
 * while UpdatedAt is a DateTime. Besides the inherited CompanyIds and Companies, it carries a
 * single CompanyId and a settable ContractCompanies list.
 */
using System;
using System.Collections.Generic;
using PageUpX.Core.Entities;

namespace Calnorex.Dorvenia.Model.Entities.Interfaces
{
    public interface IContractDetailEntity : IBaseEntity<long>, IPuxEntity<string>
    {
        long TypeId { get; set; }
        long CompanyId { get; set; }
        string Title { get; set; }
        string Quantity { get; set; }
        string Price { get; set; }
        string Alert { get; set; }
        string Comment { get; set; }
        int Position { get; set; }
        string ExpirationDate { get; set; }
        DateTime UpdatedAt { get; set; }
        bool ToDelete { get; set; }
        string ContractId { get; set; }
        IEnumerable<long> ActionIds { get; set; }
        IEnumerable<long> ContractCompanies { get; set; }

    }
}
