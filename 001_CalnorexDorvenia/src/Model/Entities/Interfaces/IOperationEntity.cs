/*
 * Operation keyed by a long CalnorexId. PlusValueReelle and PlusValuePotentielle are decimal, so
 * they keep exact base-10 amounts, unlike the double amounts in other entities. The DateTime
 * fields Date, DatePeremption and DateTri are separate, and none of them is nullable.
 */
using System;
using PageUpX.Core.Entities;

namespace Calnorex.Dorvenia.Model.Entities.Interfaces
{
    public interface IOperationEntity : IBaseEntity<long>, IPuxEntity<string>
    {
        long IdCulture { get; set; }
        long IdSociete { get; set; }
        int Recolte { get; set; }
        string CouleurLigne1 { get; set; }
        bool IsPo { get; set; }
        string Direction { get; set; }
        string LibellesLigne3 { get; set; }
        DateTime Date { get; set; }
        DateTime DatePeremption { get; set; }
        DateTime DateTri { get; set; }
        decimal PlusValueReelle { get; set; }
        decimal PlusValuePotentielle { get; set; }
        string LibellesLigne2 { get; set; }
        string LibellesLigne1 { get; set; }
    }
}
