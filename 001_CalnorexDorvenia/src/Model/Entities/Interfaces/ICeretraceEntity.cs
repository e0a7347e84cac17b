/*
 * Ceretrace record with a long CalnorexId, a name, a description, the IsDefferedAvailable flag and
 * a non-nullable harvest year.
 */
using PageUpX.Core.Entities;

namespace Calnorex.Dorvenia.Model.Entities.Interfaces
{
    public interface ICeretraceEntity : IBaseEntity<long>, IPuxEntity<string>
    {
        string Name { get; set; }
        string Description { get; set; }
        bool IsDefferedAvailable { get; set; }
        int HarvestYear { get; set; }
    }
}
