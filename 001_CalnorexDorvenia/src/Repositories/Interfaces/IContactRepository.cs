using Calnorex.Dorvenia.Model.Entities;
using PageUpX.DataAccess.Repository;

namespace Calnorex.Dorvenia.Repositories.Interfaces
{
    /// <summary>
    /// Repository of ContactEntity: the CRUD members of its base.
    /// </summary>
    public interface IContactRepository : IPuxSimpleRepository<ContactEntity, string>
    {
    }
}
