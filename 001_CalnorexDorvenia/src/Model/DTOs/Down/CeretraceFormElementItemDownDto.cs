/*
 * One choice of a Ceretrace form property. It adds to BaseFormElementItemDownDto a secondary flag
 * and ChildAssociationDownDto links that point at a child property and one of its choices.
 */
using System.Collections.Generic;
using Calnorex.Dorvenia.Model.Entities.Interfaces;
using Calnorex.Dorvenia.Model.Entities.Interfaces.Base;
using Newtonsoft.Json;

namespace Calnorex.Dorvenia.Model.DTOs.Down
{
    public class CeretraceFormElementItemDownDto : BaseFormElementItemDownDto, ICeretraceFormElementItemEntity
    {
        [JsonProperty("estSecondaire")] public bool IsSecondary { get; set; } 
        [JsonProperty("listeEnfants")] public IEnumerable<ChildAssociationDownDto> ChildAssociations { get; set; }
    }
}
