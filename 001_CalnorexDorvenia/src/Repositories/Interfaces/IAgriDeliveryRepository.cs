using Calnorex.Dorvenia.Model.Entities;

namespace Calnorex.Dorvenia.Repositories.Interfaces
{
    /// <summary>
    /// Repository of DeliveryAgriEntity: the CRUD members of its base.
    /// </summary>
    public interface IAgriDeliveryRepository : IBaseUserCompanyRepository<DeliveryAgriEntity>
    {
    }
}
