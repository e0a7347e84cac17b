/*
 * Quotation summary keyed by a string, where Date is a string and ExpirationDate and UpdateDate
 * are DateTime values. UserId is declared again although IBaseEntity<string> already declares it
 * as a long, so one public property on an implementing class serves both.
 */
using System;
using PageUpX.Core.Entities;

namespace Calnorex.Dorvenia.Model.Entities.Interfaces
{
    public interface IQuotationEntity : IBaseEntity<string>, IPuxEntity<string>
    {
        string CodeMarche { get; set; }
        string ShortLabel { get; set; }
        string Date { get; set; }
        DateTime ExpirationDate { get; set; }
        double Price { get; set; }
        double Variation { get; set; }
        string Unit { get; set; }
        int Order { get; set; }
        bool ToDelete { get; set; }
        DateTime UpdateDate { get; set; }
        string DateLabel { get; set; }
        long UserId { get; set; }
    }
}
