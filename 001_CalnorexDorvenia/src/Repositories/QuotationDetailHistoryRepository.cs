/*
 * Serves QuotationDetailHistoryEntity storage through BaseUserCompanyRepository, where repository
 * and accessor both take string as second type argument; the constructor only forwards the
 * accessor.
 */
using Calnorex.Dorvenia.Model.Entities;
using Calnorex.Dorvenia.Repositories.Interfaces;
using PageUpX.DataAccess.DataAccessor;

namespace Calnorex.Dorvenia.Repositories
{
    public class QuotationDetailHistoryRepository :  BaseUserCompanyRepository<QuotationDetailHistoryEntity, string>, IQuotationDetailHistoryRepository
    {
        public QuotationDetailHistoryRepository(IPuxSimpleDataAccessor<QuotationDetailHistoryEntity, string> puxDataAccess) : base(puxDataAccess)
        {
        }
    }
}
