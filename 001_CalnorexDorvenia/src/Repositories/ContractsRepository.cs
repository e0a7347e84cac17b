/*
 * Gives ContractsEntity records the inherited BaseRepository behaviour over a
 * single-type-parameter accessor, with only a constructor.
 */
using Calnorex.Dorvenia.Model.Entities;
using Calnorex.Dorvenia.Repositories.Interfaces;
using PageUpX.DataAccess.DataAccessor;

namespace Calnorex.Dorvenia.Repositories
{
    public class ContractsRepository : BaseRepository<ContractsEntity>
        , IContractsRepository
    {
        public ContractsRepository(IPuxSimpleDataAccessor<ContractsEntity> puxDataAccess)
            : base(puxDataAccess)
        {
        }
    }
}
