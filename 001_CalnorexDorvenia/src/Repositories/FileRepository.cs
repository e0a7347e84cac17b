/*
 * Serves FileEntity storage by handing the injected data accessor straight to BaseRepository, and
 * adds no members of its own.
 */
using Calnorex.Dorvenia.Model.Entities;
using Calnorex.Dorvenia.Repositories.Interfaces;
using PageUpX.DataAccess.DataAccessor;

namespace Calnorex.Dorvenia.Repositories
{
    public class FileRepository : BaseRepository<FileEntity>, IFileRepository
    {
        public FileRepository(IPuxSimpleDataAccessor<FileEntity> puxDataAccess) : base(puxDataAccess)
        {
        }
    }
}
