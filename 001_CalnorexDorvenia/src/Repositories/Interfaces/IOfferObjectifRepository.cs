using Calnorex.Dorvenia.Model.Entities;

namespace Calnorex.Dorvenia.Repositories.Interfaces
{
    /// <summary>
    /// Repository of OfferObjectifEntity: the CRUD members of its base.
    /// </summary>
    public interface IOfferObjectifRepository : IBaseUserCompanyRepository<OfferObjectifEntity>
    {
    }
}
