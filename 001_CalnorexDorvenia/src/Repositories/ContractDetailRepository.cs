/*
 * Gives ContractDetailEntity records every read and write of BaseUserCompanyRepository with a long
 * key, declaring no members beyond the constructor.
 */
using Calnorex.Dorvenia.Model.Entities;
using Calnorex.Dorvenia.Repositories.Interfaces;
using PageUpX.DataAccess.DataAccessor;

namespace Calnorex.Dorvenia.Repositories
{
    public class ContractDetailRepository : BaseUserCompanyRepository<ContractDetailEntity, long>
        , IContractDetailRepository
    {
        public ContractDetailRepository(IPuxSimpleDataAccessor<ContractDetailEntity, string> puxDataAccess)
            : base(puxDataAccess)
        {
        }
    }
}
