/*
 * Gives CultureOfferEntity records every read and write of BaseUserCompanyRepository with a long
 * key, adding only a constructor.
 */
using Calnorex.Dorvenia.Model.Entities;
using Calnorex.Dorvenia.Repositories.Interfaces;
using PageUpX.DataAccess.DataAccessor;

namespace Calnorex.Dorvenia.Repositories
{
    public class CultureOfferRepository : BaseUserCompanyRepository<CultureOfferEntity, long>
        , ICultureOfferRepository
    {
        public CultureOfferRepository(IPuxSimpleDataAccessor<CultureOfferEntity, string> puxDataAccess)
            : base(puxDataAccess)
        {
        }
    }
}
