using Calnorex.Dorvenia.Model.Entities;

namespace Calnorex.Dorvenia.Repositories.Interfaces
{
    /// <summary>
    /// Repository of QuotationsEntity: the CRUD members of its base.
    /// </summary>
    public interface IQuotationsRepository : IBaseRepository<QuotationsEntity>
    {
    }
}
