/*
 * Stores one DeleteAll flag for quotations per user. The key is the user id read from preferences,
 * or 0 when none is stored, so each user maps to a single key.
 */
using SQLite;

using Calnorex.Dorvenia.Model.Entities.Interfaces;
using Xamarin.Essentials;

namespace Calnorex.Dorvenia.Model.Entities
{
	public class ReferencesQuotationEntity : IReferencesCotationEntity
	{
		#region Constructors

		public ReferencesQuotationEntity() { }

		private ReferencesQuotationEntity(bool deleteAll)
		{
			Id = Preferences.Get("UserId", 0L);
			DeleteAll = deleteAll;
		}

		public ReferencesQuotationEntity(IReferencesCotationEntity entity)
			: this(entity.DeleteAll) { }

		#endregion

		[PrimaryKey]
		public long Id { get; set; }

		public bool DeleteAll { get; set; }
	}
}
