/*
 * Same shape as IFileEntity: a long key and a Path string.
 */
using PageUpX.Core.Entities;

namespace Calnorex.Dorvenia.Model.Entities.Interfaces
{
    public interface IImageEntity : IPuxEntity, IPuxEntity<long>
    {
        string Path { get; set; }
    }
}
