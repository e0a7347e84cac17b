/*
 * Agri reference keyed by a long, typed by AgriReferenceType rather than ReferenceType. FiliereId
 * is nullable, and NameWithoutFiliereName sits beside Name.
 */
using Calnorex.Dorvenia.Commons.Enums;
using PageUpX.Core.Entities;

namespace Calnorex.Dorvenia.Model.Entities.Interfaces
{
    public interface IReferenceAgriEntity : IBaseEntity<long>, IPuxEntity<string>
    {
        string Name { get; set; }
        string ShortName { get; set; }
        int Position { get; set; }
        bool ToDelete { get; set; }
        AgriReferenceType Type { get; set; }
        bool IsSecondary { get; set; }
        long? FiliereId { get; set; }
        string NameWithoutFiliereName { get; set; }
    }
}
