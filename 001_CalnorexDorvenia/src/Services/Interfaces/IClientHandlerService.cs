/*
 * Declares a service that supplies an HttpClientHandler.
 */
using System.Net.Http;

namespace Calnorex.Dorvenia.Services.Interfaces
{
	public interface IClientHandlerService
    {
        HttpClientHandler GetClient();
    }
}
