/*
 * Holds the three title labels of an operations list and stamps UpdatedAt with the local time at
 * construction, in both the default and the DTO constructor.
 */
using Calnorex.Dorvenia.Model.DTOs.Down;
using Calnorex.Dorvenia.Model.Entities.Interfaces;
using System;

namespace Calnorex.Dorvenia.Model.Entities
{
    public class OperationsEntity : BaseEntity<long>, IOperationsEntity
    {
        #region Constructors

        public OperationsEntity()
        {
            UpdatedAt = DateTime.Now;
        }

        /// <summary>
        /// Only the three titles are read from the DTO; UpdatedAt records when this object was
        /// created, not a time taken from the DTO.
        /// </summary>
        public OperationsEntity(OperationsDownDto dto)
        {
            LibelleTitre1 = dto.LibelleTitre1;
            LibelleTitre2 = dto.LibelleTitre2;
            LibelleTitre3 = dto.LibelleTitre3;

            UpdatedAt = DateTime.Now;
        }

        #endregion Constructors

        #region Properties

        public string LibelleTitre1 { get; set; }

        public string LibelleTitre2 { get; set; }

        public string LibelleTitre3 { get; set; }

        public DateTime? UpdatedAt { get; set; }

        #endregion Properties
    }
}
