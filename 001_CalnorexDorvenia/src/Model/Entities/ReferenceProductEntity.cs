using System;

using Calnorex.Dorvenia.Model.Entities.Interfaces;
using SQLite;
using Xamarin.Essentials;

namespace Calnorex.Dorvenia.Model.Entities
{
	public class ReferenceProductEntity : IReferenceProductEntity
	{
		#region Constructors

		public ReferenceProductEntity() { }

		/// <summary>
		/// The owner is taken from the "UserId" preference when the object is built, not from the
		/// caller.
		/// </summary>
		public ReferenceProductEntity(long calnorexId, string type, string name, double? quantityMini, double? quantityMax, int position, bool toDelete, DateTime? updatedAt)
		{
			// The key is user_type_calnorexId, read from the same preference as UserId, so one
			// server id can appear once per product type per user. For example user 7, type "X",
			// id 12 gives "7_X_12".
			Id = $"{Preferences.Get(nameof(UserId), 0L)}_{type}_{calnorexId}";
			UserId = Preferences.Get(nameof(UserId), 0L);
			CalnorexId = calnorexId;
			Type = type;
			Name = name;
			QuantityMini = quantityMini;
			QuantityMax = quantityMax;
			Position = position;
			ToDelete = toDelete;
			UpdatedAt = updatedAt;
		}

		public ReferenceProductEntity(IReferenceProductEntity entity)
			: this(entity.CalnorexId, entity.Type, entity.Name, entity.QuantityMini, entity.QuantityMax, entity.Position, entity.ToDelete, entity.UpdatedAt) { }

		#endregion

		[PrimaryKey]
		public string Id { get; set; }

		public long UserId { get; set; }

		public long CalnorexId { get; set; }

		public string Type { get; set; }

		public string Name { get; set; }

		public double? QuantityMini { get; set; }

		public double? QuantityMax { get; set; }

		public int Position { get; set; }

		public bool ToDelete { get; set; }

		public DateTime? UpdatedAt { get; set; }
	}
}
