using Calnorex.Dorvenia.Model.Entities;

namespace Calnorex.Dorvenia.Repositories.Interfaces
{
    /// <summary>
    /// Repository of OperationPriceObjectiveEntity: the CRUD members of its base.
    /// </summary>
    public interface IOperationPriceRepository : IBaseUserCompanyRepository<OperationPriceObjectiveEntity>
    {
    }
}
