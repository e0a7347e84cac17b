using Calnorex.Dorvenia.Model.Entities;

namespace Calnorex.Dorvenia.Repositories.Interfaces
{
    /// <summary>
    /// Repository of OffersEntity: the CRUD members of its base.
    /// </summary>
    public interface IOffersRepository : IBaseUserCompanyRepository<OffersEntity>
    {
    }
}
