/*
 * Serves OfferDetailsEntity storage through BaseUserCompanyRepository with a long type argument,
 * forwarding its string-typed accessor to the base and adding nothing else.
 */
using Calnorex.Dorvenia.Model.Entities;
using Calnorex.Dorvenia.Repositories.Interfaces;
using PageUpX.DataAccess.DataAccessor;

namespace Calnorex.Dorvenia.Repositories
{
    public class OfferDetailsRepository : BaseUserCompanyRepository<OfferDetailsEntity, long>, IOfferDetailsRepository
    {
        public OfferDetailsRepository(IPuxSimpleDataAccessor<OfferDetailsEntity, string> puxDataAccess) : base(puxDataAccess)
        {
        }
    }
}
