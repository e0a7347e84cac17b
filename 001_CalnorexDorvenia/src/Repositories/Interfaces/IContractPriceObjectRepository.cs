using Calnorex.Dorvenia.Model.Entities;

namespace Calnorex.Dorvenia.Repositories.Interfaces
{
    /// <summary>
    /// Repository of ContractPriceObjectEntity: the CRUD members of its base.
    /// </summary>
    public interface IContractPriceObjectRepository : IBaseUserCompanyRepository<ContractPriceObjectEntity>
    {
    }
}
