/*
 * Repository for DeliveryAgriEntity records with long ids; it adds nothing of its own, so every
 * read goes through the inherited user and company filtering.
 */
namespace Calnorex.Dorvenia.Repositories
{
    using Calnorex.Dorvenia.Model.Entities;
    using Calnorex.Dorvenia.Repositories.Interfaces;
    using PageUpX.DataAccess.DataAccessor;

    public class AgriDeliveryRepository : BaseUserCompanyRepository<DeliveryAgriEntity, long>, IAgriDeliveryRepository
    {
        public AgriDeliveryRepository(IPuxSimpleDataAccessor<DeliveryAgriEntity, string> puxDataAccess) : base(puxDataAccess)
        {
        }
    }
}
