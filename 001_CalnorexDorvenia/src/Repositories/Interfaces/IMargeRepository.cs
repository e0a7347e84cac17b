using Calnorex.Dorvenia.Model.Entities;

namespace Calnorex.Dorvenia.Repositories.Interfaces
{
    /// <summary>
    /// Repository of MargeEntity: the CRUD members of its base.
    /// </summary>
    public interface IMargeRepository : IBaseRepository<MargeEntity>
    {
    }
}
