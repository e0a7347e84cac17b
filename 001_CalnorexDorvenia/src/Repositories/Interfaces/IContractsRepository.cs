using Calnorex.Dorvenia.Model.Entities;

namespace Calnorex.Dorvenia.Repositories.Interfaces
{
    /// <summary>
    /// Repository of ContractsEntity: the CRUD members of its base.
    /// </summary>
    public interface IContractsRepository : IBaseRepository<ContractsEntity>
    {
    }
}
