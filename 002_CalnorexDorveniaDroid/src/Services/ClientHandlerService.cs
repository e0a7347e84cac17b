using System.Net.Http;
using Calnorex.Dorvenia.Services.Interfaces;

namespace Calnorex.Dorvenia.Droid.Services
{
    /// <summary>
    /// Gives the handler of the app's HTTP clients: a new one for each client, which owns it.
    /// </summary>
    public class ClientHandlerService : IClientHandlerService
    {
        public HttpClientHandler GetClient()
        {
            return new HttpClientHandler();
        }
    }
}
