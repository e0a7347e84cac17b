/*
 * Gives CultureOfferItemEntity records every read and write of BaseUserCompanyRepository with a
 * long key, declaring nothing beyond the constructor.
 */
using Calnorex.Dorvenia.Model.Entities;
using Calnorex.Dorvenia.Repositories.Interfaces;
using PageUpX.DataAccess.DataAccessor;

namespace Calnorex.Dorvenia.Repositories
{
    public class CultureOfferItemRepository : BaseUserCompanyRepository<CultureOfferItemEntity, long>
        , ICultureOfferItemRepository
    {
        public CultureOfferItemRepository(IPuxSimpleDataAccessor<CultureOfferItemEntity, string> puxDataAccess)
            : base(puxDataAccess)
        {
        }
    }
}
