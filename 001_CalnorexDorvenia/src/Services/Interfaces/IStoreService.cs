/*
 * Declares one asynchronous call that opens a store and reports a boolean outcome.
 */
namespace Calnorex.Dorvenia.Services.Interfaces
{
    using System.Threading.Tasks;

    public interface IStoreService
    {
        Task<bool> OpenStore();
    }
}
