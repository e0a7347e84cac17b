/*
 * Exposes string-keyed site entities through the base simple repository and adds nothing. The
 * given accessor is passed directly to the base.
 */
using Calnorex.Dorvenia.Model.Entities;
using Calnorex.Dorvenia.Repositories.Interfaces;
using PageUpX.DataAccess.DataAccessor;
using PageUpX.DataAccess.Repository;

namespace Calnorex.Dorvenia.Repositories
{
    public class SiteRepository : PuxSimpleRepositoryBase<SiteEntity, string>, ISiteRepository
    {
        public SiteRepository(IPuxSimpleDataAccessor<SiteEntity, string> puxDataAccess) : base(puxDataAccess)
        {
        }
    }
}
