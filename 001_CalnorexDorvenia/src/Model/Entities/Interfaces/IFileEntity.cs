/*
 * Long-keyed entity that holds only a file path string.
 */
using PageUpX.Core.Entities;

namespace Calnorex.Dorvenia.Model.Entities.Interfaces
{
    public interface IFileEntity : IPuxEntity, IPuxEntity<long>
    {
        string Path { get; set; }
    }
}
