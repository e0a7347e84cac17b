/*
 * Holds a server URL and an environment name; with no JsonProperty names, Json.NET matches the
 * property names themselves.
 */
namespace Calnorex.Dorvenia.Model.DTOs.Down
{
    public class QrCodeDownDto
    {
        public QrCodeDownDto() { }

        /// <summary>
        /// Sets both properties; during deserialization Json.NET uses the parameterless constructor
        /// instead.
        /// </summary>
        public QrCodeDownDto(string serverUrl, string environment)
        {
            ServerUrl = serverUrl;
            Environment = environment;
        }

        public string ServerUrl { get; set; }

        public string Environment { get; set; }
    }
}
