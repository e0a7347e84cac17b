/*
 * Holds one delivery summary card per culture, copied from a DeliveriesSummaryCardDownDto. It
 * keeps the card's quantities, labels, colour, order, expiry, percentage and harvest year. The
 * culture id is both the value passed to the base constructor and IdCulture.
 */
using System;

using Calnorex.Dorvenia.Model.DTOs.Down;
using Calnorex.Dorvenia.Model.Entities.Interfaces;
using SQLite;

namespace Calnorex.Dorvenia.Model.Entities
{
	public class SummaryCardEntity : BaseEntity<long>, ISummaryCardEntity
	{
		#region Constructors

		public SummaryCardEntity() { }

		public SummaryCardEntity(DeliveriesSummaryCardDownDto dto, DateTime? lastUpdate)
		: base(dto.IdCulture)
		{
			IdCulture = dto.IdCulture;
			QteTotal = dto.QteTotal;
			QteTotal = dto.QteTotal;
			QteLivre = dto.QteLivre;
			QteDepot = dto.QteDepot;
			QteALivrer = dto.QteALivrer;
			QteReste = dto.QteReste;
			PotentialAverageLabel = dto.PotentialAverageLabel;
			PotentialAverage = dto.PotentialAverage;
			CaSecuredLabel = dto.CaSecuredLabel;
			CaSecured = dto.CaSecured;
			Color = dto.Color;
			Order = dto.Order;
			// The DTO's DatePeremption becomes ExpirationDate. UpdateAt, by contrast, comes from
			// the lastUpdate argument and not from the DTO.
			ExpirationDate = dto.DatePeremption;
			Pourcentage = dto.Pourcentage;
			ToDelete = dto.ToDelete;
			UpdateAt = lastUpdate;
			// A null HarvestYear from the DTO becomes the year on the device clock at the moment
			// of copying, so the stored value is never null.
			HarvestYear = dto.HarvestYear ?? DateTime.Now.Year;
		}

		#endregion

		#region ISummaryCardEntity

		public long IdCulture { get; set; }

		public double QteTotal { get; set; }

		public double QteLivre { get; set; }

		public double QteDepot { get; set; }

		public double QteALivrer { get; set; }

		public double QteReste { get; set; }

		public string PotentialAverageLabel { get; set; }

		public string PotentialAverage { get; set; }

		public string CaSecuredLabel { get; set; }

		public string CaSecured { get; set; }

		public string Color { get; set; }

		public int Order { get; set; }

		public DateTime? ExpirationDate { get; set; }

		public int Pourcentage { get; set; }

		public bool ToDelete { get; set; }

		public DateTime? UpdateAt { get; set; }

		public int HarvestYear { get; set; }

		#endregion
	}
}
