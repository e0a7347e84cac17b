/*
 * One form property of a CeretraceDownDto. It builds on BaseFormElementDownDto<string> and adds
 * the server property id and a reference type. Its selectable choices nest as
 * CeretraceFormElementItemDownDto items.
 */
using System.Collections.Generic;
using Calnorex.Dorvenia.Model.Entities.Interfaces;
using Calnorex.Dorvenia.Model.Entities.Interfaces.Base;
using Newtonsoft.Json;

namespace Calnorex.Dorvenia.Model.DTOs.Down
{
    public class CeretraceFormElementDownDto : BaseFormElementDownDto<string>, ICeretraceFormElementEntity
    {
        [JsonProperty("idPropriete")] public string CalnorexId { get; set; }
        [JsonProperty("typeReferentiel")] public string ReferenceType { get; set; }

        [JsonProperty("choix")] public IEnumerable<CeretraceFormElementItemDownDto> Items { get; set; }
    }
}
