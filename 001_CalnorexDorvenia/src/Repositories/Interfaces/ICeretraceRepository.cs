/*
 * Declares the Ceretrace repository: fetch a record by id or the latest one, get an available id,
 * and duplicate from a wrapper.
 */
using System.Linq.Expressions;
using System.Threading.Tasks;
using Calnorex.Dorvenia.Model.Entities;
using Calnorex.Dorvenia.Model.EntityWrappers;
using PageUpX.DataAccess.Repository;

namespace Calnorex.Dorvenia.Repositories.Interfaces
{
    public interface ICeretraceRepository : IBaseUserCompanyRepository<CeretraceEntity>
    {
        Task<long> GetAvailableBLCalnorexId();

        Task<CeretraceEntity> GetLastCeretrace();

        Task<CeretraceEntity> GetCeretraceEntity(long calnorexId);

        /// <summary>
        /// The result is a nullable id, so duplication can yield none.
        /// </summary>
        Task<long?> DuplicateItem(CeretraceWrapper source);
    }
}
