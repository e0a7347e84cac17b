/*
 * Repository for CardEntity records with long ids. It declares nothing beyond a constructor, so
 * every query uses the user and company filter.
 */
namespace Calnorex.Dorvenia.Repositories
{
    using Calnorex.Dorvenia.Model.Entities;
    using Calnorex.Dorvenia.Repositories.Interfaces;
    using PageUpX.DataAccess.DataAccessor;

    public class CardRepository : BaseUserCompanyRepository<CardEntity, long>, ICardRepository
    {
        public CardRepository(IPuxSimpleDataAccessor<CardEntity, string> puxDataAccess) : base(puxDataAccess)
        {
        }
    }
}
