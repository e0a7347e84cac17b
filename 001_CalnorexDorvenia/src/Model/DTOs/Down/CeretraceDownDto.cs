/*
 * One Ceretrace entry read from JSON and usable as an ICeretraceEntity; its properties nest as
 * CeretraceFormElementDownDto objects, which carry their own choices.
 */
using System.Collections.Generic;
using Calnorex.Dorvenia.Model.Entities.Interfaces;
using Newtonsoft.Json;

namespace Calnorex.Dorvenia.Model.DTOs.Down
{
    public class CeretraceDownDto : BaseDownDto<long>, ICeretraceEntity
    {
        [JsonProperty("libelle")] public string Name { get; set; }
        [JsonProperty("observations")] public string Description { get; set; }
        /// <summary>
        /// Non-nullable: a missing key leaves 0, and a JSON null makes Newtonsoft.Json throw.
        /// </summary>
        [JsonProperty("recolte")] public int HarvestYear { get; set; }
        [JsonProperty("putDiffere")] public bool IsDefferedAvailable { get; set; }

        [JsonProperty("listeProprietes")] public IEnumerable<CeretraceFormElementDownDto> Properties { get; set; }
    }
}
