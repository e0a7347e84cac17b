/*
 * Links a Ceretrace choice to a child property, by its string id, and to one choice of that
 * property, by its long id, with secondary and default-value flags.
 */
using Calnorex.Dorvenia.Model.Entities.Interfaces;
using Newtonsoft.Json;

namespace Calnorex.Dorvenia.Model.DTOs.Down
{
    public class ChildAssociationDownDto : BaseDownDto<string>, ICeretraceFormChildAssociationEntity
    {
        [JsonProperty("idPropriete")] public string ChildFormElementId { get; set; }
        [JsonProperty("idChoix")] public long ChildFormElementItemId { get; set; }
        [JsonProperty("estSecondaire")] public bool IsSecondary { get; set; }
        [JsonProperty("estValeurParDefaut")] public bool IsDefaultValue { get; set; }
        /// <summary>
        /// Not read from JSON, so it stays null until code assigns a local key.
        /// </summary>
        [JsonIgnore] public string Id { get; set; }
    }
}
