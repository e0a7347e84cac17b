/*
 * Declares a string-keyed repository for reference entities, with queries for actions, cultures,
 * form properties and product types.
 */
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Calnorex.Dorvenia.Model.Entities;
using PageUpX.DataAccess.Repository;

namespace Calnorex.Dorvenia.Repositories.Interfaces
{
	public interface IReferenceRepository : IPuxSimpleRepository<ReferenceEntity, string>
	{
		Task<IEnumerable<ReferenceEntity>> GetActions();

		Task<IEnumerable<ReferenceEntity>> GetCultures();

        Task<IEnumerable<ReferenceEntity>> GetFormProperties();

		/// <summary>
		/// Resolves one form property's short name from its long id.
		/// </summary>
		Task<string> GetFormPropertyShortName(long id);

        Task<IEnumerable<ReferenceEntity>> GetProductTypes();
    }
}
