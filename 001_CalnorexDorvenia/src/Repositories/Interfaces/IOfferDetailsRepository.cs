using Calnorex.Dorvenia.Model.Entities;

namespace Calnorex.Dorvenia.Repositories.Interfaces
{
    /// <summary>
    /// Repository of OfferDetailsEntity: the CRUD members of its base.
    /// </summary>
    public interface IOfferDetailsRepository : IBaseUserCompanyRepository<OfferDetailsEntity>
    {
    }
}
