/*
 * Serves PricesEntity storage through BaseUserCompanyRepository, where repository and accessor
 * both take string as second type argument; nothing else is added.
 */
using Calnorex.Dorvenia.Model.Entities;
using Calnorex.Dorvenia.Repositories.Interfaces;
using PageUpX.DataAccess.DataAccessor;

namespace Calnorex.Dorvenia.Repositories
{
    public class PricesRepository : BaseUserCompanyRepository<PricesEntity, string>, IPricesRepository
    {
        public PricesRepository(IPuxSimpleDataAccessor<PricesEntity, string> puxDataAccess) : base(puxDataAccess)
        {
        }
    }
}
