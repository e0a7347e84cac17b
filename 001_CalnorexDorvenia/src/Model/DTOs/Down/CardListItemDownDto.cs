/*
 * One labelled row of a card's list, carried in CardDownDto.Items; each row also serves as an
 * ICardItemEntity.
 */
using Calnorex.Dorvenia.Model.Entities.Interfaces;
using Newtonsoft.Json;

namespace Calnorex.Dorvenia.Model.DTOs.Down
{
    public class CardListItemDownDto : BaseDownDto<string>, ICardItemEntity
    {
        [JsonProperty("libelle1")] public string FirstProperty { get; set; }
        [JsonProperty("libelle2")] public string SecondProperty { get; set; }
        [JsonProperty("libelle3")] public string ThirdProperty { get; set; }
        [JsonProperty("ordreLigne")] public int Position { get; set; }
        /// <summary>
        /// Never filled from JSON, so it stays null until code sets it.
        /// </summary>
        [JsonIgnore] public string CardId { get; set; }
    }
}
