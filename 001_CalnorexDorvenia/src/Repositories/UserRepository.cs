/*
 * Gives user entities the shared BaseRepository behavior with no added members, passing the
 * injected accessor to the base.
 */
using Calnorex.Dorvenia.Model.Entities;
using Calnorex.Dorvenia.Repositories.Interfaces;
using PageUpX.DataAccess.DataAccessor;

namespace Calnorex.Dorvenia.Repositories
{
    public class UserRepository : BaseRepository<UserEntity>, IUserRepository
    {
        public UserRepository(IPuxSimpleDataAccessor<UserEntity> puxDataAccess) : base(puxDataAccess)
        {
        }
    }
}
