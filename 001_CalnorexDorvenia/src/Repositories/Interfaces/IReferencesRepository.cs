using Calnorex.Dorvenia.Model.Entities;
using PageUpX.DataAccess.Repository;

namespace Calnorex.Dorvenia.Repositories.Interfaces
{
    /// <summary>
    /// Repository of ReferencesEntity: the CRUD members of its base.
    /// </summary>
    public interface IReferencesRepository : IPuxSimpleRepository<ReferencesEntity, string>
    {
    }
}
