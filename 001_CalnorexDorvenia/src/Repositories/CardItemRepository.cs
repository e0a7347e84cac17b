/*
 * Repository for CardItemEntity records whose entity ids are strings; it has no members of its own
 * and relies on the inherited user and company filtering.
 */
namespace Calnorex.Dorvenia.Repositories
{
    using Calnorex.Dorvenia.Model.Entities;
    using Calnorex.Dorvenia.Repositories.Interfaces;
    using PageUpX.DataAccess.DataAccessor;

    public class CardItemRepository : BaseUserCompanyRepository<CardItemEntity, string>, ICardItemRepository
    {
        public CardItemRepository(IPuxSimpleDataAccessor<CardItemEntity, string> puxDataAccess) : base(puxDataAccess)
        {
        }
    }
}
