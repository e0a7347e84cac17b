using Calnorex.Dorvenia.Model.Entities;

namespace Calnorex.Dorvenia.Repositories.Interfaces
{
    /// <summary>
    /// Repository of QuotationsDetailEntity: the CRUD members of its base.
    /// </summary>
    public interface IQuotationsDetailRepository : IBaseUserCompanyRepository<QuotationsDetailEntity>
    {
    }
}
