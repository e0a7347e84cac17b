/*
 * Holds three strings read from "version", "environnement" and "identite"; IdEntite is text here,
 * not a number.
 */
using Newtonsoft.Json;

namespace Calnorex.Dorvenia.Model.DTOs.Down
{
    public class MajAppDownDto
    {
        [JsonProperty("version")]
        public string Version { get; set; }

        [JsonProperty("environnement")]
        public string Environnement { get; set; }

        [JsonProperty("identite")]
        public string IdEntite { get; set; }
    }
}
