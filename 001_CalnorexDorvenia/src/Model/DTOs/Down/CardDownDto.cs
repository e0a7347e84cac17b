using System;
using System.Collections.Generic;
using Calnorex.Dorvenia.Commons.Enums;
using Calnorex.Dorvenia.Model.Entities.Interfaces;
using Newtonsoft.Json;

namespace Calnorex.Dorvenia.Model.DTOs.Down
{
    /// <summary>
    /// Card pushed by the server for the home carousel. The JSON "id" lands in CalnorexId, not in
    /// any base Id, so the server key and the local key stay apart.
    /// </summary>
    public class CardDownDto : BaseDownDto<long>, ICardEntity
    {
        [JsonProperty("id")] public long CalnorexId { get; set; }
        [JsonProperty("typeCarte")] public CardTypeEnum Type { get; set; }
        [JsonProperty("type")] public long TypeId { get; set; }
        /// <summary>
        /// Null when the card is not tied to a harvest year.
        /// </summary>
        [JsonProperty("recolte")] public int? HarvestYear { get; set; }
        [JsonProperty("idImage")] public long? ImageId { get; set; }
        [JsonProperty("titre")] public string Title { get; set; }
        [JsonProperty("description")] public string Description { get; set; }
        [JsonProperty("ordreCarte")] public int Position { get; set; }
        [JsonProperty("dateCarte")] public DateTime Date { get; set; }
        [JsonProperty("url")] public string Link { get; set; }
        [JsonProperty("libelles")] public IEnumerable<CardListItemDownDto> Items { get; set; }
        /// <summary>
        /// Non-nullable, so a missing value deserializes to DateTime.MinValue.
        /// </summary>
        [JsonProperty("datePeremption")] public DateTime ExpirationDate { get; set; }
        /// <summary>
        /// When true, the card is to be removed locally rather than stored.
        /// </summary>
        [JsonProperty("supprimer")] public bool ToDelete { get; set; }
    }
}
