/*
 * Exposes CultureOfferGroupEntity storage with string keys purely through the inherited
 * PuxSimpleRepositoryBase members, declaring nothing but a constructor.
 */
using Calnorex.Dorvenia.Model.Entities;
using Calnorex.Dorvenia.Repositories.Interfaces;
using PageUpX.DataAccess.DataAccessor;
using PageUpX.DataAccess.Repository;

namespace Calnorex.Dorvenia.Repositories
{
    public class CultureOfferGroupRepository : PuxSimpleRepositoryBase<CultureOfferGroupEntity, string>
        , ICultureOfferGroupRepository
    {
        public CultureOfferGroupRepository(IPuxSimpleDataAccessor<CultureOfferGroupEntity, string> puxDataAccess) 
            : base(puxDataAccess)
        {
        }
    }
}
