using Calnorex.Dorvenia.Model.Entities;
using PageUpX.DataAccess.Repository;

namespace Calnorex.Dorvenia.Repositories.Interfaces
{
    /// <summary>
    /// Repository of SiteEntity: the CRUD members of its base.
    /// </summary>
    public interface ISiteRepository : IPuxSimpleRepository<SiteEntity, string>
    {
    }
}
