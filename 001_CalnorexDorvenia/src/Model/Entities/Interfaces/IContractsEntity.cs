/*
 * Long-keyed entity whose only own member is the DisplayDirection flag.
 */
using PageUpX.Core.Entities;

namespace Calnorex.Dorvenia.Model.Entities.Interfaces
{
    public interface IContractsEntity : IPuxEntity, IPuxEntity<long>
    {
        bool DisplayDirection { get; set; }
    }
}
