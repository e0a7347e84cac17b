/*
 * Holds one market quotation reference as a SQLite row, with its market code and names, order,
 * expiry, deletion flag and update time. The public constructor copies an
 * IReferenceQuotationEntity and keeps its Id as the primary key.
 */
using System;

using Calnorex.Dorvenia.Model.Entities.Interfaces;
using SQLite;

namespace Calnorex.Dorvenia.Model.Entities
{
	public class ReferenceQuotationEntity : IReferenceQuotationEntity
	{
		#region Constructors

		public ReferenceQuotationEntity() { }

		private ReferenceQuotationEntity(string id, string marketCode, string marketName, string shortName, int position, DateTime expirationDate, bool toDelete, DateTime updatedAt)
		{
			Id = id;
			MarketCode = marketCode;
			MarketName = marketName;
			ShortName = shortName;
			Position = position;
			ExpirationDate = expirationDate;
			ToDelete = toDelete;
			UpdatedAt = updatedAt;
		}

		/// <summary>
		/// The referencesId argument is stored in UserId. Id is copied from the source entity
		/// unchanged, so copies of the same quotation share one key.
		/// </summary>
		public ReferenceQuotationEntity(long referencesId, IReferenceQuotationEntity entity)
			: this(entity.Id, entity.MarketCode, entity.MarketName, entity.ShortName, entity.Position, entity.ExpirationDate, entity.ToDelete, entity.UpdatedAt)
			=> UserId = referencesId;

		#endregion

		[PrimaryKey]
		public string Id { get; set; }

		public long UserId { get; set; }

		public string MarketCode { get; set; }

		public string MarketName { get; set; }

		public string ShortName { get; set; }

		public int Position { get; set; }

		public DateTime ExpirationDate { get; set; }

		public bool ToDelete { get; set; }

		public DateTime UpdatedAt { get; set; }
	}
}
