/*
 * Serves OfferFormElementEntity storage through BaseUserCompanyRepository with a long type
 * argument, passing on an accessor whose second type argument is string, and adds nothing else.
 */
using Calnorex.Dorvenia.Model.Entities;
using Calnorex.Dorvenia.Repositories.Interfaces;
using PageUpX.DataAccess.DataAccessor;

namespace Calnorex.Dorvenia.Repositories
{
    public class FormElementRepository : BaseUserCompanyRepository<OfferFormElementEntity, long>, IFormElementRepository
    {
        public FormElementRepository(IPuxSimpleDataAccessor<OfferFormElementEntity, string> puxDataAccess) : base(puxDataAccess)
        {
        }
    }
}
