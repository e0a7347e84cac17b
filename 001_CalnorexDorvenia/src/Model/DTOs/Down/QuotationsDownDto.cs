/*
 * Quotation section of the home page: a DeleteAll flag, the quotations, and DateCloture kept as a
 * raw string.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Calnorex.Dorvenia.Model.DTOs.Down
{
    public class QuotationsDownDto
    { 
        [JsonProperty("truncate")] public bool DeleteAll { get; set; }
        [JsonProperty("liste")] public IEnumerable<QuotationDownDto> Quotations { get; set; }
        [JsonProperty("dateCloture")] public string DateCloture { get; set; }
    }
}
