/*
 * Exposes ContactEntity storage with string keys purely through the inherited
 * PuxSimpleRepositoryBase members, adding no queries of its own.
 */
using Calnorex.Dorvenia.Model.Entities;
using Calnorex.Dorvenia.Repositories.Interfaces;
using PageUpX.DataAccess.DataAccessor;
using PageUpX.DataAccess.Repository;

namespace Calnorex.Dorvenia.Repositories
{
    public class ContactRepository : PuxSimpleRepositoryBase<ContactEntity, string>
        , IContactRepository
    {
        public ContactRepository(IPuxSimpleDataAccessor<ContactEntity, string> puxDataAccess)
            : base(puxDataAccess)
        {
        }
    }
}
