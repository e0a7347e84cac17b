/*
 * Contract summary that holds its detail as a ContractDetailDownDto in Item, so this entity
 * interface depends on the DTO namespace. ContractQty, DeliveredQty and RalQty are doubles, and
 * HarvestYear is a long rather than the int used elsewhere. The third row exists both as a list
 * (ListLabelRow3) and as one string (LabelRow3).
 */
using System;
using System.Collections.Generic;
using Calnorex.Dorvenia.Model.DTOs.Down;
using PageUpX.Core.Entities;

namespace Calnorex.Dorvenia.Model.Entities.Interfaces
{
    public interface IContractEntity : IBaseEntity<long>, IPuxEntity<string>
    {
        ContractDetailDownDto Item { get; set; }
        long CultureId { get; set; }
        long CompanyId { get; set; }
        long HarvestYear { get; set; }
        double ContractQty { get; set; }
        double DeliveredQty { get; set; }
        double RalQty { get; set; }
        string Label { get; set; }
        string LabelColor { get; set; }
        string ContractQtyLabel { get; set; }
        string DateLabel { get; set; }
        string PriceLabel { get; set; }
        string PriceLabelColor { get; set; }
        bool RedPrice { get; set; }
        IEnumerable<string> ListLabelRow3 { get; set; }
        DateTime Date { get; set; }
        DateTime ExpirationDate { get; set; }
        string Direction { get; set; }
        string LabelRow3 { get; set; }
    }
}
