using Calnorex.Dorvenia.Model.Entities;

namespace Calnorex.Dorvenia.Repositories.Interfaces
{
    /// <summary>
    /// Repository of CardEntity: the CRUD members of its base.
    /// </summary>
    public interface ICardRepository : IBaseUserCompanyRepository<CardEntity>
    {
    }
}
