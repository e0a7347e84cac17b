using Calnorex.Dorvenia.Model.Entities;

namespace Calnorex.Dorvenia.Repositories.Interfaces
{
    /// <summary>
    /// Repository of UserEntity: the CRUD members of its base.
    /// </summary>
    public interface IUserRepository : IBaseRepository<UserEntity>
    {
    }
}
