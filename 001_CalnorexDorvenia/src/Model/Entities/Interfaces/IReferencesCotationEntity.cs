using PageUpX.Core.Entities;
using SQLite;

namespace Calnorex.Dorvenia.Model.Entities.Interfaces
{
    /// <summary>
    /// Quotation references entity to make as a container...
    /// </summary>
    public interface IReferencesCotationEntity : IPuxEntity, IPuxEntity<long>
    {
        /// <summary>
        /// DeleteAll clears every quotation reference before new ones are stored.
        /// </summary>
        bool DeleteAll { get; set; }
    }
}
