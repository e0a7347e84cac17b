using Calnorex.Dorvenia.Model.Entities;

namespace Calnorex.Dorvenia.Repositories.Interfaces
{
    /// <summary>
    /// Repository of CultureOfferItemEntity: the CRUD members of its base.
    /// </summary>
    public interface ICultureOfferItemRepository : IBaseUserCompanyRepository<CultureOfferItemEntity>
    {
    }
}
