using Calnorex.Dorvenia.Model.Entities;

namespace Calnorex.Dorvenia.Repositories.Interfaces
{
    /// <summary>
    /// Repository of HomePageEntity: the CRUD members of its base.
    /// </summary>
    public interface IHomePageRepository : IBaseUserCompanyRepository<HomePageEntity>
    {
    }
}
