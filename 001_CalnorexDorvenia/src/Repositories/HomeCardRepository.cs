/*
 * Serves HomeCardEntity storage through BaseUserCompanyRepository with a long type argument; the
 * constructor only forwards its string-typed accessor to the base.
 */
using Calnorex.Dorvenia.Model.Entities;
using Calnorex.Dorvenia.Repositories.Interfaces;
using PageUpX.DataAccess.DataAccessor;

namespace Calnorex.Dorvenia.Repositories
{
    public class HomeCardRepository : BaseUserCompanyRepository<HomeCardEntity, long>, IHomeCardRepository
    {
        public HomeCardRepository(IPuxSimpleDataAccessor<HomeCardEntity, string> puxDataAccess) : base(puxDataAccess)
        {
        }
    }
}
