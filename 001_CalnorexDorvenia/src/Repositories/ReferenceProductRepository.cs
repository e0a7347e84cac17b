/*
 * Serves ReferenceProductEntity storage by deriving directly from the data-access library's
 * PuxSimpleRepositoryBase with a string type argument rather than from a project base class.
 */
using Calnorex.Dorvenia.Model.Entities;
using Calnorex.Dorvenia.Repositories.Interfaces;
using PageUpX.DataAccess.DataAccessor;
using PageUpX.DataAccess.Repository;

namespace Calnorex.Dorvenia.Repositories
{
    public class ReferenceProductRepository : PuxSimpleRepositoryBase<ReferenceProductEntity, string>, IReferenceProductRepository
    {
        public ReferenceProductRepository(IPuxSimpleDataAccessor<ReferenceProductEntity, string> puxDataAccess) : base(puxDataAccess)
        {
        }
    }
}
