/*
 * User-specific Ceretrace payload: the deferred flag plus form elements whose choices reuse
 * OfferFormElementItemDownDto.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Calnorex.Dorvenia.Model.DTOs.Down
{
    public class CeretraceUserDownDto
    {
        [JsonProperty("putDiffere")] public bool IsDefferedAvailable { get; set; }

        [JsonProperty("listeProprietes")] public IEnumerable<CeretraceUserFormElementDownDto> FormElements { get; set; }
    }
}
