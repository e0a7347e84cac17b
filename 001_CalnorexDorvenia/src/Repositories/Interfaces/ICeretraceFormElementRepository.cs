using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Calnorex.Dorvenia.Model.EntityWrappers;
using Calnorex.Dorvenia.Model.Entities;
using PageUpX.DataAccess.Repository;

namespace Calnorex.Dorvenia.Repositories.Interfaces
{
	/// <summary>
	/// Form elements are scoped by step number and by the owning traceability record.
	/// </summary>
	public interface ICeretraceFormElementRepository : IBaseUserCompanyRepository<CeretraceFormElementEntity>
    {
        /// <summary>
        /// A null ceretraceCalnorexId is allowed, so elements may be queried without a specific
        /// record.
        /// </summary>
        Task<IEnumerable<CeretraceFormElementEntity>> GetCeretraceElements(int stepNumber, long? ceretraceCalnorexId);

        Task<CeretraceFormElementEntity> GetCeretraceElement(int stepNumber, long? ceretraceCalnorexId, string calnorexId);

        /// <summary>
        /// Copies element items onto the record identified by ceretraceCalnorexId.
        /// </summary>
        Task DuplicateItems(long ceretraceCalnorexId, CeretraceWrapper ceretrace);
    }
}
