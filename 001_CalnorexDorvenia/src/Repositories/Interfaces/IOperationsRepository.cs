using Calnorex.Dorvenia.Model.Entities;

namespace Calnorex.Dorvenia.Repositories.Interfaces
{
    /// <summary>
    /// Repository of OperationsEntity: the CRUD members of its base.
    /// </summary>
    public interface IOperationsRepository : IBaseUserCompanyRepository<OperationsEntity>
    {
    }
}
