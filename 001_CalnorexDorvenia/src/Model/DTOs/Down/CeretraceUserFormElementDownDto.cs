/*
 * Form element inside CeretraceUserDownDto. Unlike CeretraceFormElementDownDto, it has no
 * reference type, and its choices are OfferFormElementItemDownDto items.
 */
using System.Collections.Generic;
using Calnorex.Dorvenia.Model.Entities.Interfaces.Base;
using Newtonsoft.Json;

namespace Calnorex.Dorvenia.Model.DTOs.Down
{
    public class CeretraceUserFormElementDownDto : BaseFormElementDownDto<string>
    {
        [JsonProperty("idPropriete")] public string CalnorexId { get; set; }
        [JsonProperty("choix")] public IEnumerable<OfferFormElementItemDownDto> Items { get; set; }
    }
}
