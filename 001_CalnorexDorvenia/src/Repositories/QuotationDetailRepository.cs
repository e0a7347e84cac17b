/*
 * Serves QuotationDetailEntity storage through BaseUserCompanyRepository, where repository and
 * accessor both take string as second type argument; nothing else is added.
 */
using Calnorex.Dorvenia.Model.Entities;
using Calnorex.Dorvenia.Repositories.Interfaces;
using PageUpX.DataAccess.DataAccessor;

namespace Calnorex.Dorvenia.Repositories
{
    public class QuotationDetailRepository : BaseUserCompanyRepository<QuotationDetailEntity, string>, IQuotationDetailRepository
    {
        public QuotationDetailRepository(IPuxSimpleDataAccessor<QuotationDetailEntity, string> puxDataAccess) : base(puxDataAccess)
        {
        }
    }
}
