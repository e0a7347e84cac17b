using Calnorex.Dorvenia.Model.Entities;

namespace Calnorex.Dorvenia.Repositories.Interfaces
{
    /// <summary>
    /// Repository of CardItemEntity: the CRUD members of its base.
    /// </summary>
    public interface ICardItemRepository : IBaseUserCompanyRepository<CardItemEntity>
    {
    }
}
