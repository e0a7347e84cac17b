/*
 * Gives ContractEntity records every read and write of BaseUserCompanyRepository with a long key,
 * adding nothing beyond the constructor.
 */
using Calnorex.Dorvenia.Model.Entities;
using Calnorex.Dorvenia.Repositories.Interfaces;
using PageUpX.DataAccess.DataAccessor;

namespace Calnorex.Dorvenia.Repositories
{
    public class ContractRepository : BaseUserCompanyRepository<ContractEntity, long>
        , IContractRepository
    {
        public ContractRepository(IPuxSimpleDataAccessor<ContractEntity, string> puxDataAccess)
            : base(puxDataAccess)
        {
        }
    }
}
