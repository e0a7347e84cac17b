/*
 * Parcelle reference with two labels and a Position. HarvestYear, CultureId and UpdatedAt are all
 * nullable, so an entry need not carry a year or a culture.
 */
using System;
using PageUpX.Core.Entities;

namespace Calnorex.Dorvenia.Model.Entities.Interfaces
{
   public interface IReferenceAgriParcelleEntity : IBaseEntity<long>, IPuxEntity<string>
   {
       string FirstLabel { get; set; }
       string SecondLabel { get; set; }
       int? HarvestYear { get; set; }
       long? CultureId { get; set; }
       int Position { get; set; }
       bool ToDelete { get; set; }
       DateTime? UpdatedAt { get; set; }
       
   }
}
