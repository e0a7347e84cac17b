using Calnorex.Dorvenia.Model.Entities;
using PageUpX.DataAccess.Repository;

namespace Calnorex.Dorvenia.Repositories.Interfaces
{
    /// <summary>
    /// Repository of CompanyEntity: the CRUD members of its base.
    /// </summary>
    public interface ICompanyRepository : IPuxSimpleRepository<CompanyEntity, string>
    {
    }
}
