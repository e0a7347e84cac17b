using Calnorex.Dorvenia.Model.Entities;
using PageUpX.DataAccess.Repository;

namespace Calnorex.Dorvenia.Repositories.Interfaces
{
    /// <summary>
    /// Repository of ReferenceProductEntity: the CRUD members of its base.
    /// </summary>
    public interface IReferenceProductRepository : IPuxSimpleRepository<ReferenceProductEntity, string>
    {
    }
}
