/*
 * Relies entirely on BaseUserCompanyRepository with a long type argument; the constructor forwards
 * an accessor whose second type argument is string, and no members are added.
 */
using Calnorex.Dorvenia.Model.Entities;
using Calnorex.Dorvenia.Repositories.Interfaces;
using PageUpX.DataAccess.DataAccessor;

namespace Calnorex.Dorvenia.Repositories
{
    /// <summary>
    /// Définit le repository associé à l'entité <see cref="ReferenceAgriEntity"/>.
    /// </summary>
    public class ReferenceAgriRepository : BaseUserCompanyRepository<ReferenceAgriEntity, long>, IReferenceAgriRepository
    {
        public ReferenceAgriRepository(IPuxSimpleDataAccessor<ReferenceAgriEntity, string> puxDataAccess) : base(puxDataAccess)
        {
        }
    }
}
