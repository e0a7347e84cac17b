using Calnorex.Dorvenia.Model.Entities;

namespace Calnorex.Dorvenia.Repositories.Interfaces
{
    /// <summary>
    /// Repository of ContractEntity: the CRUD members of its base.
    /// </summary>
    public interface IContractRepository : IBaseUserCompanyRepository<ContractEntity>
    {
    }
}
