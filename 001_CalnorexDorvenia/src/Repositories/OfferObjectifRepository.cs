/*
 * Serves OfferObjectifEntity storage through BaseUserCompanyRepository with a long type argument,
 * forwarding its string-typed accessor to the base and adding nothing else.
 */
using Calnorex.Dorvenia.Model.Entities;
using Calnorex.Dorvenia.Repositories.Interfaces;
using PageUpX.DataAccess.DataAccessor;

namespace Calnorex.Dorvenia.Repositories
{
    public class OfferObjectifRepository : BaseUserCompanyRepository<OfferObjectifEntity, long>, IOfferObjectifRepository
    {
        public OfferObjectifRepository(IPuxSimpleDataAccessor<OfferObjectifEntity, string> puxDataAccess) : base(puxDataAccess)
        {
        }
    }
}
