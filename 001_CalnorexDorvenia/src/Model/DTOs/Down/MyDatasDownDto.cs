/*
 * Card payload with a "truncate" flag, an update stamp parsed as a DateTime, and the cards from
 * "cartes", exposed through IMyDatasEntity.
 */
using Calnorex.Dorvenia.Model.Entities.Interfaces;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Calnorex.Dorvenia.Model.DTOs.Down
{
    public class MyDatasDownDto : BaseDownDto<long?>, IMyDatasEntity
    {
        [JsonProperty("truncate")]
        public bool DeleteAll { get; set; }

        [JsonProperty("dateMaj")]
        public System.DateTime UpdatedAt { get; set; }

        /// <summary>
        /// If the key is absent, this stays null rather than becoming an empty sequence.
        /// </summary>
        [JsonProperty("cartes")]
        public IEnumerable<CardDownDto> Cards { get; set; }
    }
}
