/*
 * Operation detail line keyed by a long CalnorexId. OperationCompanies and Actions are single
 * strings rather than the long lists that other detail interfaces use. DateMaj is a string while
 * DatePeremption is a DateTime, and OperationId is a string.
 */
using System;
using PageUpX.Core.Entities;

namespace Calnorex.Dorvenia.Model.Entities.Interfaces
{
    public interface IOperationDetailEntity : IBaseEntity<long>, IPuxEntity<string>
    {
        long IdType { get; set; }
        string OperationCompanies { get; set; }
        string OperationId { get; set; }
        long IdSociete { get; set; }
        string LibellePrincipal { get; set; }
        string LibelleQuantite { get; set; }
        string LibellePrix { get; set; }
        string LibelleAlerte { get; set; }
        string LibelleCommentaire { get; set; }
        int Ordre { get; set; }
        DateTime DatePeremption { get; set; }
        string DateMaj { get; set; }
        bool Supprimer { get; set; }
        string Actions { get; set; }
    }
}
