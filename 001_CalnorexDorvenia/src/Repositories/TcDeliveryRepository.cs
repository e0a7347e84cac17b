/*
 * Exposes delivery TC entities through BaseUserCompanyRepository with no added members, passing
 * the string-keyed accessor straight to the base.
 */
using Calnorex.Dorvenia.Model.Entities;
using Calnorex.Dorvenia.Repositories.Interfaces;
using PageUpX.DataAccess.DataAccessor;
using PageUpX.DataAccess.Repository;


namespace Calnorex.Dorvenia.Repositories
{
    public class TcDeliveryRepository : BaseUserCompanyRepository<DeliveryTCEntity, long>, ITcDeliveryRepository
    {
        public TcDeliveryRepository(IPuxSimpleDataAccessor<DeliveryTCEntity, string> puxDataAccess) : base(puxDataAccess)
        {
        }
    }
}
