/*
 * Price label that refers to a contract detail twice: by the string ContractDetailId and by the
 * long ContractDetailCalnorexId, which matches IContractDetailEntity's CalnorexId type.
 */
using System;
using PageUpX.Core.Entities;

namespace Calnorex.Dorvenia.Model.Entities.Interfaces
{
    public interface IContractPriceObjectEntity : IPuxEntity, IPuxEntity<long>
    {
        long CompanyId { get; set; }
        string Label { get; set; }
        DateTime ExpirationDate { get; set; }
        int Position { get; set; }
        string ContractDetailId { get; set; }
        long ContractDetailCalnorexId { get; set; }
    }
}
