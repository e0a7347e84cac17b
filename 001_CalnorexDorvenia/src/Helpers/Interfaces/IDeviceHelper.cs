/*
 * Declares a single call that returns a unique device identifier string.
 */
namespace Calnorex.Dorvenia.Helpers.Interfaces
{
    public interface IDeviceHelper
    {
        string GetUniqueDeviceId();
    }
}
