/*
 * Exposes summary card entities through BaseUserCompanyRepository with no added members. The
 * string-keyed accessor it receives is handed directly to that base.
 */
using Calnorex.Dorvenia.Commons.Enums;
using Calnorex.Dorvenia.Model.Entities;
using Calnorex.Dorvenia.Repositories.Interfaces;
using PageUpX.DataAccess.DataAccessor;
using PageUpX.DataAccess.Repository;


namespace Calnorex.Dorvenia.Repositories
{
    public class SummaryCardRepository : BaseUserCompanyRepository<SummaryCardEntity, long>, ISummaryCardRepository
    {
        public SummaryCardRepository(IPuxSimpleDataAccessor<SummaryCardEntity, string> puxDataAccess) : base(puxDataAccess)
        {
        }
    }
}
