/*
 * Serves OfferPriceEntity storage through BaseUserCompanyRepository, where both the repository and
 * its accessor take string as second type argument; nothing else is added.
 */
using Calnorex.Dorvenia.Model.Entities;
using Calnorex.Dorvenia.Repositories.Interfaces;
using PageUpX.DataAccess.DataAccessor;

namespace Calnorex.Dorvenia.Repositories
{
    public class OfferPriceRepository : BaseUserCompanyRepository<OfferPriceEntity, string>, IOfferPriceRepository
    {
        public OfferPriceRepository(IPuxSimpleDataAccessor<OfferPriceEntity, string> puxDataAccess) : base(puxDataAccess)
        {
        }
    }
}
