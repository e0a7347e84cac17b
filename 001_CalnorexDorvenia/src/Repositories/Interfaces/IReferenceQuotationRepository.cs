using Calnorex.Dorvenia.Model.Entities;
using PageUpX.DataAccess.Repository;

namespace Calnorex.Dorvenia.Repositories.Interfaces
{
    /// <summary>
    /// Repository of ReferenceQuotationEntity: the CRUD members of its base.
    /// </summary>
    public interface IReferenceQuotationRepository : IPuxSimpleRepository<ReferenceQuotationEntity, string>
    {
    }
}
