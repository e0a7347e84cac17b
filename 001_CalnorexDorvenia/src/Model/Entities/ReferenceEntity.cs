/*
 * Holds one reference entry of a given type for the current user as a SQLite row keyed by a
 * string. The entry has a name, short name, order, deletion flag, a secondary flag and an optional
 * FiliereId. The public constructor copies an IReferenceEntity and derives the key, the owner and
 * the type.
 */
using Calnorex.Dorvenia.Commons.Enums;
using Calnorex.Dorvenia.Model.Entities.Interfaces;
using SQLite;
using Xamarin.Essentials;

namespace Calnorex.Dorvenia.Model.Entities
{
	public class ReferenceEntity : IReferenceEntity
	{
		public ReferenceEntity()
		{
		}

		private ReferenceEntity(long referenceId, string name, string shortName, int position, bool toDelete, bool isSecondary, long? filiereId, string nameWithoutFiliereName)
		{
			ReferenceId = referenceId;
			Name = name;
			ShortName = shortName;
			Position = position;
			ToDelete = toDelete;
			IsSecondary = isSecondary;
			FiliereId = filiereId;
			NameWithoutFiliereName = nameWithoutFiliereName;
		}

		public ReferenceEntity(string referencesId, ReferenceType type, IReferenceEntity entity)
			: this(entity.ReferenceId, entity.Name, entity.ShortName, entity.Position, entity.ToDelete, entity.IsSecondary, entity.FiliereId, entity.NameWithoutFiliereName)
		{
			// The key is referencesId_ReferenceId, so referencesId "3" and id 12 give "3_12". The
			// user id is part of the key only if referencesId already carries it.
			Id = $"{referencesId}_{entity.ReferenceId}";
			// UserId is read from the stored preference and is 0 when none is stored.
			UserId = Preferences.Get(nameof(UserId), 0L);
			Type = type;
		}

		[PrimaryKey]
		public string Id { get; set; }

		public long ReferenceId { get; set; }

		public long UserId { get; set; }

		public ReferenceType Type { get; set; }

		public string Name { get; set; }

		public string ShortName { get; set; }

		public int Position { get; set; }

		public bool ToDelete { get; set; }

		public long? FiliereId { get; set; }

		public bool IsSecondary { get; set; }

		public string NameWithoutFiliereName { get; set; }
	}
}
