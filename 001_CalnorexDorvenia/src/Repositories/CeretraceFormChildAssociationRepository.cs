namespace Calnorex.Dorvenia.Repositories
{
    using Calnorex.Dorvenia.Model.Entities;
    using Calnorex.Dorvenia.Repositories.Interfaces;
    using PageUpX.DataAccess.DataAccessor;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;

    public class CeretraceFormChildAssociationRepository : BaseUserCompanyRepository<CeretraceFormChildAssociationEntity, string>, ICeretraceFormChildAssociationRepository
    {
        public CeretraceFormChildAssociationRepository(IPuxSimpleDataAccessor<CeretraceFormChildAssociationEntity, string> puxDataAccess) : base(puxDataAccess)
        {
        }

        /// <summary>
        /// Matches each item's CalnorexId with an association's ParentFormElementItemId. It searches
        /// only the associations the current user and company can see. An item with several
        /// associations yields each one.
        /// </summary>
        public async Task<IEnumerable<CeretraceFormChildAssociationEntity>> GetChildAssociationsFromItems(IEnumerable<CeretraceFormElementItemEntity> items)
        {
            var entities = await GetItemsAsync();
            if (entities?.Any() ?? false)
                return items.Join(entities,
                    item => new { id = item.CalnorexId },
                    association => new { id = association.ParentFormElementItemId },
                    (item, association) => association);
            // Returns null, not an empty sequence, when there are no associations.
            return default;
        }
    }
}
