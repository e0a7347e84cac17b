using Calnorex.Dorvenia.Model.Entities;

namespace Calnorex.Dorvenia.Repositories.Interfaces
{
    /// <summary>
    /// Repository of FileEntity: the CRUD members of its base.
    /// </summary>
    public interface IFileRepository : IBaseRepository<FileEntity>
    {
    }
}
