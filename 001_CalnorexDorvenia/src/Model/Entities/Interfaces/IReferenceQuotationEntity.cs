/*
 * Market reference for one user, with code, short and full names, Position and expiry. It declares
 * UserId itself because it does not extend IBaseEntity.
 */
using System;
using PageUpX.Core.Entities;

namespace Calnorex.Dorvenia.Model.Entities.Interfaces
{
    public interface IReferenceQuotationEntity : IPuxEntity<string>
    {
        long UserId { get; set; }
        string MarketCode { get; set; }
        string ShortName { get; set; }
        string MarketName { get; set; }
        int Position { get; set; }
        DateTime ExpirationDate { get; set; }
        bool ToDelete { get; set; }
        DateTime UpdatedAt { get; set; }

    }
}
