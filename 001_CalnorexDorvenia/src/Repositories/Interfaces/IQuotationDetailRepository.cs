using Calnorex.Dorvenia.Model.Entities;

namespace Calnorex.Dorvenia.Repositories.Interfaces
{
    /// <summary>
    /// Repository of QuotationDetailEntity: the CRUD members of its base.
    /// </summary>
    public interface IQuotationDetailRepository : IBaseUserCompanyRepository<QuotationDetailEntity>
    {
    }
}
