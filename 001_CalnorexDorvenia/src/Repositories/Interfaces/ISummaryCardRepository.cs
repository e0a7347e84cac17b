using Calnorex.Dorvenia.Model.Entities;

namespace Calnorex.Dorvenia.Repositories.Interfaces
{
    /// <summary>
    /// Repository of SummaryCardEntity: the CRUD members of its base.
    /// </summary>
    public interface ISummaryCardRepository : IBaseUserCompanyRepository<SummaryCardEntity>
    {
    }
}
