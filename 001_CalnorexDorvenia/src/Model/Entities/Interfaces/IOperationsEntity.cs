/*
 * Long-keyed entity whose only own members are three title labels, LibelleTitre1 to LibelleTitre3.
 */
using PageUpX.Core.Entities;

namespace Calnorex.Dorvenia.Model.Entities.Interfaces
{
    public interface IOperationsEntity : IBaseEntity<long>, IPuxEntity<string>
    {
        string LibelleTitre1 { get; set; }
        string LibelleTitre2 { get; set; }
        string LibelleTitre3 { get; set; }
    }
}
