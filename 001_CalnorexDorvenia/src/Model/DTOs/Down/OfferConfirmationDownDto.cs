/*
 * Wraps one message string read from the "message" key.
 */
using Calnorex.Dorvenia.Model.DTOs.Up;
using Newtonsoft.Json;

namespace Calnorex.Dorvenia.Model.DTOs.Down
{
    public class OfferConfirmationDownDto
    {
        /// <summary>
        /// The class has no parameterless constructor, so Json.NET builds it through this one and
        /// matches "message" to the parameter by name.
        /// </summary>
        public OfferConfirmationDownDto(string message)
        {
            Message = message;
        }

        [JsonProperty("message")]
        public string Message { get; set; }
    }
}
