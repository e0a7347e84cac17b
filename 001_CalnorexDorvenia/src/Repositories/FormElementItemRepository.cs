/*
 * Serves OfferFormElementItemEntity storage through BaseUserCompanyRepository with a long type
 * argument, passing on an accessor whose second type argument is string, and adds nothing else.
 */
using Calnorex.Dorvenia.Model.Entities;
using Calnorex.Dorvenia.Repositories.Interfaces;
using PageUpX.DataAccess.DataAccessor;

namespace Calnorex.Dorvenia.Repositories
{
    public class FormElementItemRepository : BaseUserCompanyRepository<OfferFormElementItemEntity, long>, IFormElementItemRepository
    {
        public FormElementItemRepository(IPuxSimpleDataAccessor<OfferFormElementItemEntity, string> puxDataAccess) : base(puxDataAccess)
        {
        }
    }
}
