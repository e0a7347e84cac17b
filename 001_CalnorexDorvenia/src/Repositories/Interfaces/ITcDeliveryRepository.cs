using Calnorex.Dorvenia.Model.Entities;

namespace Calnorex.Dorvenia.Repositories.Interfaces
{
    /// <summary>
    /// Repository of DeliveryTCEntity: the CRUD members of its base.
    /// </summary>
    public interface ITcDeliveryRepository : IBaseUserCompanyRepository<DeliveryTCEntity>
    {
    }
}
