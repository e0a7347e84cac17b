/*
 * Builds a storable operation row from an operation DTO, keyed by the id of the DTO's details
 * rather than a top-level id. It passes the base constructor the same id that an
 * OperationDetailEntity built from those details receives. The two label lists are flattened into
 * semicolon-separated strings, the details object is kept in memory only, and OperationsId links
 * the row to its parent list.
 */
using Calnorex.Dorvenia.Model.DTOs.Down;
using Calnorex.Dorvenia.Model.Entities.Interfaces;
using System;

namespace Calnorex.Dorvenia.Model.Entities
{
    public class OperationEntity : BaseEntity<long>, IOperationEntity
    {
        #region Constructors

        public OperationEntity()
        {
        }

        /// <summary>
        /// dto.Details must be set before this runs, because its Id is read for the base call.
        /// </summary>
        public OperationEntity(OperationDownDto dto, string operationsId) : base(dto.Details.Id)
        {
            IdCulture = dto.IdCulture;
            IdSociete = dto.IdSociete;
            Recolte = dto.Recolte;
            CouleurLigne1 = dto.CouleurLigne1;
            IsPo = dto.IsPo;
            Direction = dto.Direction;
            LibellesLigne3 = dto.LibellesLigne3;
            Date = dto.Date;
            DatePeremption = dto.DatePeremption;
            DateTri = dto.DateTri;
            PlusValueReelle = dto.PlusValueReelle;
            PlusValuePotentielle = dto.PlusValuePotentielle;
            // string.Join throws on a null list; an empty list gives "", and ["A", "B"] gives
            // "A;B".
            LibellesLigne1 = string.Join(";", dto.LibellesLigne1);
            LibellesLigne2 = string.Join(";", dto.LibellesLigne2);
            Details = dto.Details;
            OperationsId = operationsId;
        }

        #endregion Constructors

        #region Properties

        public string OperationsId { get; set; }

        public long IdCulture { get; set; }

        public long IdSociete { get; set; }

        public int Recolte { get; set; }

        public string CouleurLigne1 { get; set; }

        public bool IsPo { get; set; }

        public string Direction { get; set; }

        public string LibellesLigne3 { get; set; }

        public DateTime Date { get; set; }

        public DateTime DatePeremption { get; set; }

        public DateTime DateTri { get; set; }

        public decimal PlusValueReelle { get; set; }

        public decimal PlusValuePotentielle { get; set; }

        public string LibellesLigne2 { get; set; }

        public string LibellesLigne1 { get; set; }

        [SQLite.Ignore]
        public OperationDetailsDownDto Details { get; set; }

        #endregion Properties
    }
}
