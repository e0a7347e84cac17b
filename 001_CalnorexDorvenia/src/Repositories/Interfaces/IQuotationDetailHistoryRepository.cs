using Calnorex.Dorvenia.Model.Entities;

namespace Calnorex.Dorvenia.Repositories.Interfaces
{
    /// <summary>
    /// Repository of QuotationDetailHistoryEntity: the CRUD members of its base.
    /// </summary>
    public interface IQuotationDetailHistoryRepository : IBaseUserCompanyRepository<QuotationDetailHistoryEntity>
    {
    }
}
