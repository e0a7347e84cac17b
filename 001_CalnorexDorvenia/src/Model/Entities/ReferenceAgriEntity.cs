using System;
using Calnorex.Dorvenia.Commons.Enums;
using Calnorex.Dorvenia.Model.Entities.Interfaces;
using SQLite;

namespace Calnorex.Dorvenia.Model.Entities
{
	public class ReferenceAgriEntity : BaseEntity<long>, IReferenceAgriEntity
	{
		public ReferenceAgriEntity()
		{
		}

		/// <summary>
		/// Passes calnorexId to the base constructor and copies the remaining fields one for one.
		/// </summary>
		public ReferenceAgriEntity(long calnorexId, string name, string shortName, int position, bool toDelete, bool isSecondary, long? filiereId, string nameWithoutFiliereName)
			: base(calnorexId)
		{
			Name = name;
			ShortName = shortName;
			Position = position;
			ToDelete = toDelete;
			IsSecondary = isSecondary;
			FiliereId = filiereId;
			NameWithoutFiliereName = nameWithoutFiliereName;
		}

		/// <summary>
		/// Copies a server row and stamps it with its reference type and the time of the update it
		/// came from.
		/// </summary>
		public ReferenceAgriEntity(IReferenceAgriEntity entity, AgriReferenceType type, DateTime updatedAt)
			: this(entity.CalnorexId, entity.Name, entity.ShortName, entity.Position, entity.ToDelete, entity.IsSecondary, entity.FiliereId, entity.NameWithoutFiliereName)
		{
			Type = type;
			UpdatedAt = updatedAt;
			// The key joins UserId and CompanyIds, which come from the base class, with the
			// CalnorexId and the type, so one server id can be stored once per user, company list
			// and type. An empty CompanyIds is written as "0".
			Id = $"{UserId}_{(string.IsNullOrEmpty(CompanyIds) ? "0" : CompanyIds)}_{CalnorexId}_{type}";
		}

		public string Name { get; set; }

		public string ShortName { get; set; }

		public int Position { get; set; }

		public bool ToDelete { get; set; }

		public AgriReferenceType Type { get; set; }

		public DateTime UpdatedAt { get; set; }

		public bool IsSecondary { get; set; }

		public long? FiliereId { get; set; }

		public string NameWithoutFiliereName { get; set; }
	}
}
