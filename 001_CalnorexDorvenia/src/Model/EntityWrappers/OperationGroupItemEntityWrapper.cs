/*
 * Flattens an OperationEntity into display fields, splitting its semicolon-separated label lines
 * into columns and copying its dates, direction and ids.
 */
using Calnorex.Dorvenia.Model.Entities;
using System;

namespace Calnorex.Dorvenia.Model.EntityWrappers
{
    public class OperationGroupItemEntityWrapper
    {
        /// <summary>
        /// Leaves every field at its default.
        /// </summary>
        public OperationGroupItemEntityWrapper()
        {
        }

        /// <summary>
        /// LibellesLigne1 and LibellesLigne2 must not be null, or Split throws
        /// NullReferenceException.
        /// </summary>
        public OperationGroupItemEntityWrapper(OperationEntity operationEntity)
        {
            // Split always yields at least one part, so the first-column checks always pass; an
            // empty string gives one empty part.
            var labelLine1Length = operationEntity.LibellesLigne1.Split(';').Length;
            var labelLine2Length = operationEntity.LibellesLigne2.Split(';').Length;
            CultureId = operationEntity.IdCulture;
            HarvestYear = operationEntity.Recolte;
            // Example: "A;B;C" gives the columns "A" and "B" and drops the third part, while "A"
            // gives "A" and "".
            LabelLine1Column1 = labelLine1Length >= 1 ? operationEntity.LibellesLigne1.Split(';')[0] : "";
            LabelLine1Column2 = labelLine1Length >= 2 ? operationEntity.LibellesLigne1.Split(';')[1] : "";
            Line1Color = operationEntity.CouleurLigne1;
            LabelLine2Column1 = labelLine2Length >= 1 ? operationEntity.LibellesLigne2.Split(';')[0] : "";
            LabelLine2Column2 = labelLine2Length >= 2 ? operationEntity.LibellesLigne2.Split(';')[1] : "";
            LabelLine2Column3 = labelLine2Length >= 3 ? operationEntity.LibellesLigne2.Split(';')[2] : "";
            LabelLine3 = operationEntity.LibellesLigne3;
            Date = operationEntity.Date;
            DatePeremption = operationEntity.DatePeremption;
            // Taken from DateTri, separately from Date.
            DateOrder = operationEntity.DateTri;
            IsPo = operationEntity.IsPo;
            Direction = operationEntity.Direction;
            CalnorexOperationId = operationEntity.CalnorexId;
            // The local string key, while CalnorexOperationId holds the remote id.
            OperationId = operationEntity.Id;
        }

        public string OperationId { get; set; }
        public long CalnorexOperationId { get; set; }
        public bool IsPo { get; set; }
        public long CultureId { get; set; }
        public int HarvestYear { get; set; }
        public string LabelLine1Column1 { get; set; }
        public string LabelLine1Column2 { get; set; }
        public string Line1Color { get; set; }
        public string LabelLine2Column1 { get; set; }
        public string LabelLine2Column2 { get; set; }
        public string LabelLine2Column3 { get; set; }
        public string LabelLine3 { get; set; }
        public DateTime Date { get; set; }
        public DateTime DatePeremption { get; set; }
        public DateTime DateOrder { get; set; }
        public string Direction { get; set; }
    }
}
