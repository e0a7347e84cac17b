/*
 * Holds the definition of one form field, keyed by a server id of any type: its group, title,
 * order, required flag, type, value kind, size and bounds. The public copy constructor reads every
 * field from an IBaseFormElementEntity. It sends them, with a key chosen by the caller, through
 * the private field-by-field constructor, which passes the id and the key to the base constructor.
 */
using Calnorex.Dorvenia.Model.Entities.Interfaces.Base;

namespace Calnorex.Dorvenia.Model.Entities.Base
{
	public class BaseFormElementEntity<TCalnorexId> : BaseEntity<TCalnorexId>, IBaseFormElementEntity<TCalnorexId>
	{
		#region Constructors

		public BaseFormElementEntity() { }

		private BaseFormElementEntity(TCalnorexId id, string compositeId)
			: base(id, compositeId) { }

		private BaseFormElementEntity(string compositeId, TCalnorexId id, string groupName, string title, int position, bool isRequired, long typeId, string valueType, int? maxSize, string defaultValue, string valueMini, string valueMaxi)
			: base(id, compositeId)
		{
			GroupName = groupName;
			Title = title;
			Position = position;
			IsRequired = isRequired;
			TypeId = typeId;
			ValueType = valueType;
			MaxSize = maxSize;
			DefaultValue = defaultValue;
			ValueMini = valueMini;
			ValueMaxi = valueMaxi;
		}

		/// <summary>
		/// The caller supplies compositeId, and it reaches the base constructor unchanged next to
		/// entity.CalnorexId. No key is derived here.
		/// </summary>
		public BaseFormElementEntity(IBaseFormElementEntity<TCalnorexId> entity, string compositeId)
			: this(compositeId, entity.CalnorexId, entity.GroupName, entity.Title, entity.Position, entity.IsRequired, entity.TypeId, entity.ValueType, entity.MaxSize, entity.DefaultValue, entity.ValueMini, entity.ValueMaxi) { }

		#endregion

		public string GroupName { get; set; }

		public string Title { get; set; }

		public int Position { get; set; }

		public bool IsRequired { get; set; }

		public long TypeId { get; set; }

		public string ValueType { get; set; }

		public int? MaxSize { get; set; }

		public string DefaultValue { get; set; }

		/// <summary>
		/// ValueMini and ValueMaxi are strings, so bounds are kept exactly as given and are not
		/// parsed or checked against each other.
		/// </summary>
		public string ValueMini { get; set; }

		public string ValueMaxi { get; set; }
	}
}
