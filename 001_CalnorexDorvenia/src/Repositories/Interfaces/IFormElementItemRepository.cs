using Calnorex.Dorvenia.Model.Entities;

namespace Calnorex.Dorvenia.Repositories.Interfaces
{
    /// <summary>
    /// Repository of OfferFormElementItemEntity: the CRUD members of its base.
    /// </summary>
    public interface IFormElementItemRepository : IBaseUserCompanyRepository<OfferFormElementItemEntity>
    {
    }
}
