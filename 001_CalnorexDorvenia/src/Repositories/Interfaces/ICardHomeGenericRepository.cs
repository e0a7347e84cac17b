using Calnorex.Dorvenia.Model.Entities;

namespace Calnorex.Dorvenia.Repositories.Interfaces
{
    /// <summary>
    /// Repository of CardHomeGenericEntity: the CRUD members of its base.
    /// </summary>
    public interface ICardHomeGenericRepository : IBaseUserCompanyRepository<CardHomeGenericEntity>
    {
    }
}
