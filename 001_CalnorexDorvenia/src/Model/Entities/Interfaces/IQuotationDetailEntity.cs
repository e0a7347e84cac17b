/*
 * Quotation detail keyed by a string and linked through the string QuotationsId. Value, Variation,
 * Opening, Minimum and Maximum are doubles, and Volume and Po are longs. MarketClosedDate is a
 * string, while Date and UpdatedAt are DateTime values.
 */
using System;
using PageUpX.Core.Entities;

namespace Calnorex.Dorvenia.Model.Entities.Interfaces
{
    public interface IQuotationDetailEntity : IBaseEntity<string>, IPuxEntity<string>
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
