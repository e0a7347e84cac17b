/*
 * Turns an operation details DTO into a storable row keyed by the DTO id. The company list and the
 * action ids are flattened into semicolon-separated strings, because only scalar columns are
 * saved. ActionIds converts between that string and numbers in both directions, and
 * PriceObjectives keeps the DTO's objectives in memory without a column. OperationId links the row
 * to its operation.
 */
using Calnorex.Dorvenia.Model.DTOs.Down;
using Calnorex.Dorvenia.Model.Entities.Interfaces;
using Calnorex.Dorvenia.Model.Entities.Interfaces.Base;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Calnorex.Dorvenia.Model.Entities
{
    public class OperationDetailEntity : BaseEntity<long>, IOperationDetailEntity
    {
        #region Constructors

        public OperationDetailEntity()
        {
        }

        public OperationDetailEntity(OperationDetailsDownDto dto, string operationId) : base(dto.Id)
        {
            IdType = dto.IdType;
            // A null or empty list gives "" instead of null; {3, 8} gives "3;8".
            OperationCompanies = dto.OperationCompanies?.Any() == true ? string.Join(";", dto.OperationCompanies) : "";
            IdSociete = dto.IdSociete;
            LibelleAlerte = dto.LibelleAlerte;
            LibelleCommentaire = dto.LibelleCommentaire;
            LibellePrincipal = dto.LibellePrincipal;
            LibellePrix = dto.LibellePrix;
            LibelleQuantite = dto.LibelleQuantite;
            Ordre = dto.Ordre;
            DatePeremption = dto.DatePeremption;
            DateMaj = dto.DateMaj;
            Supprimer = dto.Supprimer;
            Actions = dto.ActionIds?.Any() == true ? string.Join(";", dto.ActionIds) : "";
            OperationId = operationId;
            PriceObjectives = dto.ObjectifsPrix;
        }

        #endregion Constructors

        #region Properties

        public long IdType { get; set; }

        public string OperationCompanies { get; set; }

        public string OperationId { get; set; }

        public long IdSociete { get; set; }

        public string LibellePrincipal { get; set; }

        public string LibelleQuantite { get; set; }

        public string LibellePrix { get; set; }

        public string LibelleAlerte { get; set; }

        public string LibelleCommentaire { get; set; }

        public int Ordre { get; set; }

        public DateTime DatePeremption { get; set; }

        public string DateMaj { get; set; }

        public bool Supprimer { get; set; }

        public string Actions { get; set; }

        [SQLite.Ignore]
        public IEnumerable<long> ActionIds
        {
            // Splits Actions back into numbers, so "3;8" gives {3, 8}. An empty or null Actions
            // gives null rather than an empty list, and a segment that is not a number makes
            // long.Parse throw.
            get => Actions?.Any() == true ? Array.ConvertAll(Actions?.Split(';'), long.Parse) : null;
            // Setting null or an empty sequence stores "", which the getter then reads back as
            // null.
            set => Actions = value?.Any() == true ? string.Join(";", value) : "";
        }

        [SQLite.Ignore]
        public IEnumerable<IBaseObjectifEntity<long>> PriceObjectives { get; set; }

        #endregion Properties
    }
}
