using Calnorex.Dorvenia.Model.Entities;

namespace Calnorex.Dorvenia.Repositories.Interfaces
{
    /// <summary>
    /// Repository of MyDatasEntity: the CRUD members of its base.
    /// </summary>
    public interface IMyDatasRepository : IBaseUserCompanyRepository<MyDatasEntity>
    {
    }
}
