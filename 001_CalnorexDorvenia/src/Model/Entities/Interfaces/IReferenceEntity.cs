using Calnorex.Dorvenia.Commons.Enums;
using PageUpX.Core.Entities;

namespace Calnorex.Dorvenia.Model.Entities.Interfaces
{
    /// <summary>
    /// All Reference are generics and contains a type that can identify it for each module
    /// </summary>
    public interface IReferenceEntity : IPuxEntity<string>
    {
        /// <summary>
        /// Server id of the reference. The string key is the local one.
        /// </summary>
        long ReferenceId{ get; set; }
        long UserId { get; set; }
        string Name { get; set; }
        string ShortName { get; set; }
        int Position { get; set; }
        bool ToDelete { get; set; }
        ReferenceType Type { get; set; }
        /// <summary>
        /// NameWithoutFiliereName gives the name with the filiere part removed.
        /// </summary>
        long? FiliereId { get; set; }
        bool IsSecondary { get; set; }
        string NameWithoutFiliereName { get; set; }
    }
}
