using Calnorex.Dorvenia.Model.Entities;

namespace Calnorex.Dorvenia.Repositories.Interfaces
{
    /// <summary>
    /// Repository of ImageEntity: the CRUD members of its base.
    /// </summary>
    public interface IImageRepository : IBaseRepository<ImageEntity>
    {
    }
}
