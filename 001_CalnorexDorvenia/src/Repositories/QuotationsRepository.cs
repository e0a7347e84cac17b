/*
 * Serves QuotationsEntity storage by passing the injected data accessor to BaseRepository, with no
 * further members of its own.
 */
using Calnorex.Dorvenia.Model.Entities;
using Calnorex.Dorvenia.Repositories.Interfaces;
using PageUpX.DataAccess.DataAccessor;

namespace Calnorex.Dorvenia.Repositories
{
    public class QuotationsRepository : BaseRepository<QuotationsEntity>, IQuotationsRepository
    {
        public QuotationsRepository(IPuxSimpleDataAccessor<QuotationsEntity> puxDataAccess) : base(puxDataAccess)
        {
        }
    }
}
