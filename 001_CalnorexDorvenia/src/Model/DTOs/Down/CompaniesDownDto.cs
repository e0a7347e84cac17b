/*
 * Company list payload: a DeleteAll flag, the companies, and a limit that stays null when the JSON
 * omits it.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Calnorex.Dorvenia.Model.DTOs.Down
{
    public class CompaniesDownDto
    {
        [JsonProperty("truncate")] public bool DeleteAll { get; set; }
        [JsonProperty("societes")] public List<CompanyDownDto> Companies { get; set; }
        [JsonProperty("limite")] public int? Limit { get; set; }
    }
}
