using Calnorex.Dorvenia.Model.Entities;

namespace Calnorex.Dorvenia.Repositories.Interfaces
{
    /// <summary>
    /// Repository of ContractDetailEntity: the CRUD members of its base.
    /// </summary>
    public interface IContractDetailRepository : IBaseUserCompanyRepository<ContractDetailEntity>
    {
    }
}
