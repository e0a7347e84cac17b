using Calnorex.Dorvenia.Model.Entities;

namespace Calnorex.Dorvenia.Repositories.Interfaces
{
    /// <summary>
    /// Repository of QuotationEntity: the CRUD members of its base.
    /// </summary>
    public interface IQuotationRepository : IBaseUserCompanyRepository<QuotationEntity>
    {
    }
}
