using Calnorex.Dorvenia.Model.Entities;

namespace Calnorex.Dorvenia.Repositories.Interfaces
{
    /// <summary>
    /// Repository of HomeCardEntity: the CRUD members of its base.
    /// </summary>
    public interface IHomeCardRepository : IBaseUserCompanyRepository<HomeCardEntity>
    {
    }
}
