using Calnorex.Dorvenia.Model.Entities;

namespace Calnorex.Dorvenia.Repositories.Interfaces
{
    /// <summary>
    /// Repository of OperationDetailEntity: the CRUD members of its base.
    /// </summary>
    public interface IOperationDetailRepository : IBaseUserCompanyRepository<OperationDetailEntity>
    {
    }
}
