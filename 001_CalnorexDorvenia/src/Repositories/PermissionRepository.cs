/*
 * Serves PermissionEntity storage by deriving directly from the data-access library's
 * PuxSimpleRepositoryBase with a string type argument rather than from a project base class,
 * adding no members.
 */
using Calnorex.Dorvenia.Model.Entities;
using Calnorex.Dorvenia.Repositories.Interfaces;
using PageUpX.DataAccess.DataAccessor;
using PageUpX.DataAccess.Repository;
using Xamarin.Forms;

namespace Calnorex.Dorvenia.Repositories
{
    public class PermissionRepository : PuxSimpleRepositoryBase<PermissionEntity, string>, IPermissionRepository
    {
        public PermissionRepository(IPuxSimpleDataAccessor<PermissionEntity, string> puxDataAccess) : base(puxDataAccess)
        {
        }
    }
}
