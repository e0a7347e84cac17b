/*
 * Serves OffersEntity storage through BaseUserCompanyRepository with a nullable long type
 * argument, forwarding its string-typed accessor and adding nothing else.
 */
using Calnorex.Dorvenia.Model.Entities;
using Calnorex.Dorvenia.Repositories.Interfaces;
using PageUpX.DataAccess.DataAccessor;

namespace Calnorex.Dorvenia.Repositories
{
    public class OffersRepository : BaseUserCompanyRepository<OffersEntity, long?>, IOffersRepository
    {
        public OffersRepository(IPuxSimpleDataAccessor<OffersEntity, string> puxDataAccess) : base(puxDataAccess)
        {
        }
    }
}
