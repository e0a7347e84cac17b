/*
 * Long-keyed entity whose only own member is the DiffTime string.
 */
using PageUpX.Core.Entities;

namespace Calnorex.Dorvenia.Model.Entities.Interfaces
{
    public interface IQuotationsEntity : IPuxEntity, IPuxEntity<long>
    {
        string DiffTime { get; set; }
    }
}
