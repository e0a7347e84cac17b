using Calnorex.Dorvenia.Model.Entities;

namespace Calnorex.Dorvenia.Repositories.Interfaces
{
    /// <summary>
    /// Repository of ReferenceAgriEntity: the CRUD members of its base.
    /// </summary>
    public interface IReferenceAgriRepository : IBaseUserCompanyRepository<ReferenceAgriEntity>
    {
    }
}
