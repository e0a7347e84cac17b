using Calnorex.Dorvenia.Model.Entities;

namespace Calnorex.Dorvenia.Repositories.Interfaces
{
    /// <summary>
    /// Repository of ReferenceAgriParcelleEntity: the CRUD members of its base.
    /// </summary>
    public interface IReferenceAgriParcelleRepository : IBaseUserCompanyRepository<ReferenceAgriParcelleEntity>
    {
    }
}
