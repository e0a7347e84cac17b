using Calnorex.Dorvenia.Model.Entities;

namespace Calnorex.Dorvenia.Repositories.Interfaces
{
    /// <summary>
    /// Repository of CultureOfferEntity: the CRUD members of its base.
    /// </summary>
    public interface ICultureOfferRepository : IBaseUserCompanyRepository<CultureOfferEntity>
    {
    }
}
