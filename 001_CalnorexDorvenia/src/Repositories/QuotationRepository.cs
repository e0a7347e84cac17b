/*
 * Serves QuotationEntity storage through BaseUserCompanyRepository, where repository and accessor
 * both take string as second type argument; nothing else is added.
 */
using Calnorex.Dorvenia.Model.Entities;
using Calnorex.Dorvenia.Repositories.Interfaces;
using PageUpX.DataAccess.DataAccessor;

namespace Calnorex.Dorvenia.Repositories
{
    public class QuotationRepository : BaseUserCompanyRepository<QuotationEntity, string>, IQuotationRepository
    {
        public QuotationRepository(IPuxSimpleDataAccessor<QuotationEntity, string> puxDataAccess) : base(puxDataAccess)
        {
        }
    }
}
