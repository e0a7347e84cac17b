/*
 * Declares a repository for form child association entities. Beyond the base queries, it resolves
 * the associations for a whole set of element items in one call.
 */
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Calnorex.Dorvenia.Model.Entities;
using PageUpX.DataAccess.Repository;

namespace Calnorex.Dorvenia.Repositories.Interfaces
{
    public interface ICeretraceFormChildAssociationRepository : IBaseUserCompanyRepository<CeretraceFormChildAssociationEntity>
    {
        Task<IEnumerable<CeretraceFormChildAssociationEntity>> GetChildAssociationsFromItems(IEnumerable<CeretraceFormElementItemEntity> items);
	}
}
