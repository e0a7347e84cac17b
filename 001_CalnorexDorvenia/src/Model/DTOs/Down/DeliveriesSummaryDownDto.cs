/*
 * Delivery summary payload: a DeleteAll flag, the summary cards, and an update time that defaults
 * to DateTime.MinValue when the key is missing.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Calnorex.Dorvenia.Model.DTOs.Down
{
    public class DeliveriesSummaryDownDto
    {
        [JsonProperty("truncate")] public bool DeleteAll { get; set; }
        [JsonProperty("cartes")] public List<DeliveriesSummaryCardDownDto> Cartes { get; set; }
        [JsonProperty("dateMaj")] public DateTime UpdatedAt { get; set; }
    }
}
