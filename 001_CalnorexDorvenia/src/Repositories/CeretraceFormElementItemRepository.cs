/*
 * Finds form element items by their parent element, always through the user and company filtered
 * GetItemsAsync. It either joins a set of elements on Id to item ParentId, or queries for a single
 * element.
 */
namespace Calnorex.Dorvenia.Repositories
{
    using Calnorex.Dorvenia.Model.Entities;
    using Calnorex.Dorvenia.Repositories.Interfaces;
    using PageUpX.DataAccess.DataAccessor;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;

    public class CeretraceFormElementItemRepository : BaseUserCompanyRepository<CeretraceFormElementItemEntity, long>, ICeretraceFormElementItemRepository
    {
        public CeretraceFormElementItemRepository(IPuxSimpleDataAccessor<CeretraceFormElementItemEntity, string> puxDataAccess) : base(puxDataAccess)
        {
        }

        /// <summary>
        /// Yields one item for each matching element and item pair. For example, elements 4 and 9
        /// yield only the items whose ParentId is 4 or 9. Returns null when the elements are null
        /// or empty, or when no items are visible.
        /// </summary>
        public async Task<IEnumerable<CeretraceFormElementItemEntity>> GetItemsFromElements(IEnumerable<CeretraceFormElementEntity> elements)
        {
            if (elements?.Any() ?? false)
            {
                var itemEntities = await GetItemsAsync();
                if (itemEntities?.Any() ?? false)
                    return elements.Join(itemEntities,
                        element => new { id = element.Id },
                        item => new { id = item.ParentId },
                        (element, item) => item);
                return null;
            }

            return null;
        }

        /// <summary>
        /// The parent match is passed as the filter, so the user and company filter still applies
        /// on top of it.
        /// </summary>
        public async Task<IEnumerable<CeretraceFormElementItemEntity>> GetItemsFromElement(CeretraceFormElementEntity element)
        {
            return await GetItemsAsync(x => x.ParentId == element.Id);
        }
    }
}
