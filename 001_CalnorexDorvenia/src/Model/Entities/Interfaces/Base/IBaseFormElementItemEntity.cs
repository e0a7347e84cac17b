/*
 * Declares a selectable item of a form element, keyed by long and by a string PUX key, with
 * labels, ordering and an optional number.
 */
using PageUpX.Core.Entities;

namespace Calnorex.Dorvenia.Model.Entities.Interfaces.Base
{
    public interface IBaseFormElementItemEntity : IBaseEntity<long>, IPuxEntity<string>
    {
        string Title { get; set; }

        string Description { get; set; }

        string ValueLabel { get; set; }

        bool IsDefaultValue { get; set; }

        int Position { get; set; }

        double? Value { get; set; }
	}
}
