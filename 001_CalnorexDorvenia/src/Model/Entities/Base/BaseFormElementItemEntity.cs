/*
 * Holds one selectable item of a form element, linked to that element through ParentId. It carries
 * titles, a value label, a default flag, an order and an optional number. The copy constructor
 * builds the storage key from the parent key and the item id.
 */
using Calnorex.Dorvenia.Model.Entities.Interfaces.Base;

namespace Calnorex.Dorvenia.Model.Entities.Base
{
	public class BaseFormElementItemEntity : BaseEntity<long>, IBaseFormElementItemEntity
	{
		#region Constructors

		public BaseFormElementItemEntity() { }

		private BaseFormElementItemEntity(long id, string compositeId)
			: base(id, compositeId) { }

		/// <summary>
		/// The key is parentId_id. For parentId "4_2" and id 9 the base receives "4_2_9", so the
		/// same item id can be stored once under each parent.
		/// </summary>
		private BaseFormElementItemEntity(string parentId, long id, string title, string description, string valueLabel, bool isDefaultValue, int position, double? value)
			: base(id, $"{parentId}_{id}")
		{
			ParentId = parentId;
			Title = title;
			Description = description;
			ValueLabel = valueLabel;
			IsDefaultValue = isDefaultValue;
			Position = position;
			Value = value;
		}

		public BaseFormElementItemEntity(IBaseFormElementItemEntity entity, string parentId)
			: this(parentId, entity.CalnorexId, entity.Title, entity.Description, entity.ValueLabel, entity.IsDefaultValue, entity.Position, entity.Value) { }

		#endregion

		public string ParentId { get; set; }

		public string Title { get; set; }

		public string Description { get; set; }

		public string ValueLabel { get; set; }

		public bool IsDefaultValue { get; set; }

		public int Position { get; set; }

		public double? Value { get; set; }
	}
}
