/*
 * Declares exactly the same fifteen members as IQuotationDetailEntity, yet neither interface
 * extends the other. Code cannot treat one as the other, and a member added to one does not appear
 * in the other.
 */
using System;
using PageUpX.Core.Entities;

namespace Calnorex.Dorvenia.Model.Entities.Interfaces
{
    public interface IQuotationDetailHistoryEntity : IBaseEntity<string>, IPuxEntity<string>
    {
        string QuotationsId { get; set; }
        string Timetable { get; set; }
        double Value { get; set; }
        double Variation { get; set; }
        double Opening { get; set; }
        double Minimum { get; set; }
        double Maximum { get; set; }
        long Volume { get; set; }
        long Po { get; set; }
        DateTime Date { get; set; }
        string MarketCode { get; set; }
        bool ToDelete { get; set; }
        DateTime UpdatedAt { get; set; }
        bool IsMarketClosed { get; set; }
        string MarketClosedDate { get; set; }
    }
}
