using Calnorex.Dorvenia.Model.Entities;

namespace Calnorex.Dorvenia.Repositories.Interfaces
{
    /// <summary>
    /// Repository of ReferencesQuotationEntity: the CRUD members of its base.
    /// </summary>
    public interface IReferencesQuotationRepository : IBaseRepository<ReferencesQuotationEntity>
    {
    }
}
