/*
 * Holds one generic home-page card as Newtonsoft.Json reads it. Each property takes the JSON value
 * under the key in its attribute. The class also implements ICardHomeGenericEntity, so the same
 * object can go wherever that entity shape is expected. GeneriqueDownDto carries a list of these
 * cards.
 */
using System;
using Calnorex.Dorvenia.Commons.Enums;
using Calnorex.Dorvenia.Model.Entities;
using Calnorex.Dorvenia.Model.Entities.Interfaces;
using Newtonsoft.Json;

namespace Calnorex.Dorvenia.Model.DTOs.Down
{
    public class CardHomeGenericDownDto : BaseDownDto<long>, ICardHomeGenericEntity
    {
        [JsonProperty("libelleTitre")] public string Title { get; set; }
        [JsonProperty("couleurTitre")] public string TitleColor { get; set; }
        [JsonProperty("valeurTitre")] public string TitleValue { get; set; }
        [JsonProperty("couleurValeurTitre")] public string TitleValueColor { get; set; }
        [JsonProperty("libelleSousTitre")] public string SubTitle { get; set; }
        [JsonProperty("couleurSousTitre")] public string SubTitleColor { get; set; }
        [JsonProperty("valeurSousTitre")] public string SubTitleValue { get; set; }
        [JsonProperty("couleurValeurSousTitre")] public string SubTitleValueColor { get; set; }
        [JsonProperty("ordreCarte")] public int Position { get; set; }
        /// <summary>
        /// Nullable, so an absent or null key leaves null rather than zero; CultureId below behaves
        /// the same way.
        /// </summary>
        [JsonProperty("recolte")] public int? HarvestYear { get; set; }
        [JsonProperty("idCulture")] public long? CultureId { get; set; }
        [JsonProperty("type")] public GenericHomeCardEnum Type { get; set; }
    }
}
