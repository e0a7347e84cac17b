/*
 * String-keyed form element whose ReferenceType is a plain string, not the ReferenceType enum.
 */
using Calnorex.Dorvenia.Model.Entities.Interfaces.Base;

namespace Calnorex.Dorvenia.Model.Entities.Interfaces
{
    public interface ICeretraceFormElementEntity : IBaseFormElementEntity<string>, IBaseEntity<string>
    {
        string ReferenceType { get; set; }
    }
}
