using Calnorex.Dorvenia.Model.Entities;

namespace Calnorex.Dorvenia.Repositories.Interfaces
{
    /// <summary>
    /// Repository of OfferFormElementEntity: the CRUD members of its base.
    /// </summary>
    public interface IFormElementRepository : IBaseUserCompanyRepository<OfferFormElementEntity>
    {
    }
}
