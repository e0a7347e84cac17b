using Calnorex.Dorvenia.Model.Entities;

namespace Calnorex.Dorvenia.Repositories.Interfaces
{
    /// <summary>
    /// Repository of OfferPriceEntity: the CRUD members of its base.
    /// </summary>
    public interface IOfferPriceRepository : IBaseUserCompanyRepository<OfferPriceEntity>
    {
    }
}
