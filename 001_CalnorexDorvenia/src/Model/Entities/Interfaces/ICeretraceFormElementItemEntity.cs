/*
 * Long-keyed form element item that adds only the IsSecondary flag to its base interfaces.
 */
using Calnorex.Dorvenia.Model.Entities.Interfaces.Base;

namespace Calnorex.Dorvenia.Model.Entities.Interfaces
{
    public interface ICeretraceFormElementItemEntity : IBaseFormElementItemEntity, IBaseEntity<long>
    {
        bool IsSecondary { get; set; }
    }
}
