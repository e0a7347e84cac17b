using Calnorex.Dorvenia.Model.Entities;

namespace Calnorex.Dorvenia.Repositories.Interfaces
{
    /// <summary>
    /// Repository of PricesEntity: the CRUD members of its base.
    /// </summary>
    public interface IPricesRepository : IBaseUserCompanyRepository<PricesEntity>
    {
    }
}
