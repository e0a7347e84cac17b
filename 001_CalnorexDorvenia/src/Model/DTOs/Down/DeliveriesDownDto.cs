/*
 * Delivery list payload: a DeleteAll flag, quality-observation header labels, an update time, the
 * deliveries and an optional limit.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Calnorex.Dorvenia.Model.DTOs.Down
{
    public class DeliveriesDownDto
    {
        [JsonProperty("truncate")] public bool DeleteAll { get; set; }
        [JsonProperty("libelleEnteteObsQualite")] public List<string> LibelleEnteteObsQualite { get; set; }
        /// <summary>
        /// Nullable, so an absent date stays null.
        /// </summary>
        [JsonProperty("dateMaj")] public DateTime? UpdatedAt { get; set; }
        [JsonProperty("liste")] public List<DeliveryDownDto> Deliveries { get; set; }
        [JsonProperty("limite")] public int? Limit { get; set; }
    }
}
