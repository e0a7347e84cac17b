/*
 * Holds one objective of a company, with its label, optional expiry, order and a last-item flag.
 * It can also copy one from an IBaseObjectifEntity and tie it to an offer.
 */
using System;
using Calnorex.Dorvenia.Model.Entities.Interfaces.Base;

namespace Calnorex.Dorvenia.Model.Entities.Base
{
	public class BaseObjectifEntity : BaseEntity<long>, IBaseObjectifEntity<long>
	{
		#region Constructors

		public BaseObjectifEntity() { }

		public BaseObjectifEntity(long calnorexId, long companyId, string label, DateTime? expirationDate, int position, bool isLastItem = false)
			: base(calnorexId)
		{
			CompanyId = companyId;
			Label = label;
			ExpirationDate = expirationDate;
			Position = position;
			IsLastItem = isLastItem;
		}

		/// <summary>
		/// The chained constructor receives false for isLastItem, and OfferId stays 0 there. This
		/// constructor then sets both from its own arguments.
		/// </summary>
		public BaseObjectifEntity(long offerId, IBaseObjectifEntity<long> entity, bool isLastItem)
			: this(entity.CalnorexId, entity.CompanyId, entity.Label, entity.ExpirationDate, entity.Position, false)
		{
			OfferId = offerId;
			IsLastItem = isLastItem;
		}

		#endregion

		public long OfferId { get; set; }

		public long CompanyId { get; set; }

		public string Label { get; set; }

		public DateTime? ExpirationDate { get; set; }

		public int Position { get; set; }

		public bool IsLastItem { get; set; }
	}
}
