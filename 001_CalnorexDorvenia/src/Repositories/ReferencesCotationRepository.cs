/*
 * Binds quotation reference entities to the shared BaseRepository and adds no members of its own.
 * The injected accessor goes straight to the base constructor.
 */
using Calnorex.Dorvenia.Model.Entities;
using Calnorex.Dorvenia.Repositories.Interfaces;
using PageUpX.DataAccess.DataAccessor;

namespace Calnorex.Dorvenia.Repositories
{
    public class ReferencesCotationRepository : BaseRepository<ReferencesQuotationEntity>, IReferencesQuotationRepository
    {
        public ReferencesCotationRepository(IPuxSimpleDataAccessor<ReferencesQuotationEntity> puxDataAccess) : base(puxDataAccess)
        {
        }
    }
}
