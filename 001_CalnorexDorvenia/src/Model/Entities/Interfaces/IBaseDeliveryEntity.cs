/*
 * Shared contract for delivery records, generic over the CalnorexId type through IBaseEntity<T>.
 * Quantity is a number, but Weight and Price are strings, so they hold text as supplied and cannot
 * be summed directly. The row and label properties carry display text and a colour.
 */
using System;
using PageUpX.Core.Entities;

namespace Calnorex.Dorvenia.Model.Entities.Interfaces
{
    public interface IBaseDeliveryEntity<T> : IBaseEntity<T>, IPuxEntity<string>
    {
        long CultureId { get; set; }
        long CompanyId { get; set; }
        double Quantity { get; set; }
        string Weight { get; set; }
        string Price { get; set; }
        DateTime Date { get; set; }
        int Recolte { get; set; }
        DateTime ExpirationDate { get; set; }
        bool ToDelete { get; set; }
        string LibelleObsQualite { get; set; }
        DateTime UpdatedAt { get; set; }
        string LibelleObsQualiteEntete { get; set; }
        string FirstRowFirstLabel { get; set; }
        string FirstRowSecondLabel { get; set; }
        string FirstRowColor { get; set; }
        string SecondRowLabel { get; set; }
        string ThirdRowLabel { get; set; }
        string CommentObsQualite { get; set; }

    }
}
