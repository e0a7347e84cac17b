/*
 * Refers to a child form element by a string id and to an element item by a long id. These match
 * the CalnorexId types of ICeretraceFormElementEntity and ICeretraceFormElementItemEntity.
 */
using PageUpX.Core.Entities;

namespace Calnorex.Dorvenia.Model.Entities.Interfaces
{
    public interface ICeretraceFormChildAssociationEntity : IBaseEntity<string>, IPuxEntity<string>
    {
        string ChildFormElementId { get; set; }
        long ChildFormElementItemId { get; set; }
        bool IsSecondary { get; set; }
        bool IsDefaultValue { get; set; }
    }
}
