/*
 * Stores, for each user and reference type, whether all references must be deleted and when they
 * were last updated.
 */
using System;

using Calnorex.Dorvenia.Commons.Enums;
using Calnorex.Dorvenia.Model.Entities.Interfaces;
using SQLite;
using Xamarin.Essentials;

namespace Calnorex.Dorvenia.Model.Entities
{
	public class ReferencesEntity : IReferencesEntity
	{
		#region Constructors

		public ReferencesEntity() { }

		private ReferencesEntity(bool deleteAll, DateTime? updatedAt)
		{
			UserId = Preferences.Get(nameof(UserId), 0L);
			DeleteAll = deleteAll;
			UpdatedAt = updatedAt;
		}

		public ReferencesEntity(IReferencesEntity entity, ReferenceType referenceType)
			: this(entity.DeleteAll, entity.UpdatedAt)
		{
			// The key is user_type with the enum name, so user 7 gives "7_" followed by the type
			// name. The user id comes from the same preference as UserId and is 0 if none is
			// stored.
			Id = $"{Preferences.Get(nameof(UserId), 0L)}_{referenceType}";
			ReferenceType = referenceType;
		}

		#endregion

		[PrimaryKey]
		public string Id { get; set; }

		public long UserId { get; set; }

		public bool DeleteAll { get; set; }

		public DateTime? UpdatedAt { get; set; }

		public ReferenceType ReferenceType { get; set; }
	}
}
