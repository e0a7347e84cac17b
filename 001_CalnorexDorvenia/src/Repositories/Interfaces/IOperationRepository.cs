using Calnorex.Dorvenia.Model.Entities;

namespace Calnorex.Dorvenia.Repositories.Interfaces
{
    /// <summary>
    /// Repository of OperationEntity: the CRUD members of its base.
    /// </summary>
    public interface IOperationRepository : IBaseUserCompanyRepository<OperationEntity>
    {
    }
}
