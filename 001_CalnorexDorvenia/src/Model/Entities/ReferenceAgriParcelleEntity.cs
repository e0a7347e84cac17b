/*
 * Holds one plot reference for local storage: two labels, an optional harvest year and culture, an
 * order, a deletion flag and the last update time.
 */
using System;
using SQLite;

using Calnorex.Dorvenia.Model.Entities.Interfaces;

namespace Calnorex.Dorvenia.Model.Entities
{
	public class ReferenceAgriParcelleEntity : BaseEntity<long>, IReferenceAgriParcelleEntity
	{
		#region Constructors

		public ReferenceAgriParcelleEntity() { }

		/// <summary>
		/// Only calnorexId goes to the base constructor, and the other arguments are stored as
		/// given. A null year, culture or date stays null instead of becoming 0 or a default date.
		/// </summary>
		public ReferenceAgriParcelleEntity(long calnorexId, string firstLabel, string secondLabel, int? harvestYear, long? cultureId, int position, bool toDelete, DateTime? updatedAt)
			: base(calnorexId)
		{
			FirstLabel = firstLabel;
			SecondLabel = secondLabel;
			HarvestYear = harvestYear;
			CultureId = cultureId;
			Position = position;
			ToDelete = toDelete;
			UpdatedAt = updatedAt;
		}

		/// <summary>
		/// Copies an existing plot entity field by field. The CalnorexId goes through the
		/// constructor above to the base constructor.
		/// </summary>
		public ReferenceAgriParcelleEntity(IReferenceAgriParcelleEntity entity)
			: this(entity.CalnorexId, entity.FirstLabel, entity.SecondLabel, entity.HarvestYear, entity.CultureId, entity.Position, entity.ToDelete, entity.UpdatedAt) { }

		#endregion

		public string FirstLabel { get; set; }

		public string SecondLabel { get; set; }

		public int? HarvestYear { get; set; }

		public long? CultureId { get; set; }

		public int Position { get; set; }

		public bool ToDelete { get; set; }

		public DateTime? UpdatedAt { get; set; }
	}
}
