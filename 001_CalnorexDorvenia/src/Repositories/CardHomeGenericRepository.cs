/*
 * Repository for CardHomeGenericEntity records with long ids, adding no members, so its reads are
 * filtered by the current user and by the selected farm or companies.
 */
namespace Calnorex.Dorvenia.Repositories
{
    using Calnorex.Dorvenia.Model.Entities;
    using Calnorex.Dorvenia.Repositories.Interfaces;
    using PageUpX.DataAccess.DataAccessor;

    public class CardHomeGenericRepository : BaseUserCompanyRepository<CardHomeGenericEntity, long>, ICardHomeGenericRepository
    {
        public CardHomeGenericRepository(IPuxSimpleDataAccessor<CardHomeGenericEntity, string> puxDataAccess) : base(puxDataAccess)
        {
        }
    }
}
