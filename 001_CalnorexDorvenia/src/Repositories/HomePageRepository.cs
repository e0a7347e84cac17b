/*
 * Serves HomePageEntity storage through BaseUserCompanyRepository with a nullable long type
 * argument; the constructor only forwards its string-typed accessor to the base.
 */
using Calnorex.Dorvenia.Model.Entities;
using Calnorex.Dorvenia.Repositories.Interfaces;
using PageUpX.DataAccess.DataAccessor;

namespace Calnorex.Dorvenia.Repositories
{
    public class HomePageRepository : BaseUserCompanyRepository<HomePageEntity, long?>, IHomePageRepository
    {
        public HomePageRepository(IPuxSimpleDataAccessor<HomePageEntity, string> puxDataAccess) : base(puxDataAccess)
        {
        }
    }
}
