/*
 * Exposes string-keyed reference entities through the base simple repository without adding
 * members. All behavior comes from the base, using the accessor passed in.
 */
using Calnorex.Dorvenia.Commons.Enums;
using Calnorex.Dorvenia.Model.Entities;
using Calnorex.Dorvenia.Repositories.Interfaces;
using PageUpX.DataAccess.DataAccessor;
using PageUpX.DataAccess.Repository;


namespace Calnorex.Dorvenia.Repositories
{
    public class ReferencesRepository : PuxSimpleRepositoryBase<ReferencesEntity, string>, IReferencesRepository
    {
        public ReferencesRepository(IPuxSimpleDataAccessor<ReferencesEntity, string> puxDataAccess) : base(puxDataAccess)
        {
        }
    }
}
