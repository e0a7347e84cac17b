/*
 * Declares adding data transfer stack items and, as a separate call, launching the stack transfer.
 */
using System.Threading.Tasks;
using Calnorex.Dorvenia.Model.Entities;

namespace Calnorex.Dorvenia.Services.Interfaces
{
    public interface IDataTransferStackService
    {
        Task AddDataTransferStackItemEntity(DataTransferStackItemEntity dataTransferStackItemEntity);

        Task LaunchStackTransfer();
    }
}
