/*
 * Reads string-keyed reference entities and narrows them by ReferenceType through predicates
 * passed to the base GetItemsAsync. Each query uses ConfigureAwait(false), so continuations do not
 * return to the caller's synchronization context.
 */
using Calnorex.Dorvenia.Commons.Enums;
using Calnorex.Dorvenia.Model.Entities;
using Calnorex.Dorvenia.Repositories.Interfaces;
using PageUpX.DataAccess.DataAccessor;
using PageUpX.DataAccess.Repository;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Calnorex.Dorvenia.Repositories
{
    public class ReferenceRepository : PuxSimpleRepositoryBase<ReferenceEntity, string>, IReferenceRepository
    {
        public ReferenceRepository(IPuxSimpleDataAccessor<ReferenceEntity, string> puxDataAccess) : base(puxDataAccess)
        {
        }

        /// <inheritdoc />
        public async Task<IEnumerable<ReferenceEntity>> GetActions()
         => await GetItemsAsync(x => x.Type == ReferenceType.Action).ConfigureAwait(false);

        /// <inheritdoc />
        public async Task<IEnumerable<ReferenceEntity>> GetCultures()
         => await GetItemsAsync(x => x.Type == ReferenceType.Culture).ConfigureAwait(false);

        /// <inheritdoc />
        public async Task<IEnumerable<ReferenceEntity>> GetFormProperties()
         => await GetItemsAsync(x => x.Type == ReferenceType.OffreProperty).ConfigureAwait(false);

        /// <summary>
        /// Finds form property references whose ReferenceId equals id and returns the short name of
        /// the first match, or null when none matches.
        /// </summary>
        public async Task<string> GetFormPropertyShortName(long id)
        {
            var entities = await GetItemsAsync(x => x.Type == ReferenceType.OffreProperty && x.ReferenceId == id).ConfigureAwait(false);

            // When several entries share the id, the first one in the order GetItemsAsync returns
            // wins.
            return entities?.FirstOrDefault()?.ShortName;
        }
        /// <inheritdoc />
        public async Task<IEnumerable<ReferenceEntity>> GetProductTypes()
         => await GetItemsAsync(x => x.Type == ReferenceType.PhytoProduct).ConfigureAwait(false);
    }
}
