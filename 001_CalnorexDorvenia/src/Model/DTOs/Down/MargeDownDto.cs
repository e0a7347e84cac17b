/*
 * A list of display rows read as one JSON payload. MargeDownDto wraps the rows from "liste" with
 * the "truncate" flag and the "dateMaj" stamp, and each MargeItemDownDto maps one row onto
 * IMargeEntity.
 */
using Calnorex.Dorvenia.Model.Entities.Interfaces;
using Newtonsoft.Json;
using PageUpX.Core.Entities;
using System.Collections.Generic;

namespace Calnorex.Dorvenia.Model.DTOs.Down
{
    public class MargeDownDto
    {
        [JsonProperty("truncate")]
        public bool DeleteAll { get; set; }

        /// <summary>
        /// The update stamp is kept as the raw string from the JSON and is not parsed as a date.
        /// </summary>
        [JsonProperty("dateMaj")]
        public string UpdatedAt { get; set; }

        [JsonProperty("liste")]
        public List<MargeItemDownDto> Marges { get; set; }
    }

    public class MargeItemDownDto : IMargeEntity
    {
        [JsonProperty("enfant")]
        public bool IsChild { get; set; }

        [JsonProperty("libelleEntete")]
        public string FirstLabel { get; set; }

        [JsonProperty("libelleValeur1")]
        public string SecondLabel { get; set; }

        [JsonProperty("libelleValeur2")]
        public string ThirdLabel { get; set; }

        [JsonProperty("couleurValeur")]
        public string ValueColor { get; set; }

        [JsonProperty("ordre")]
        public int Position { get; set; }

        /// <summary>
        /// The serializer ignores UserId and Id, so they stay 0 after reading until other code
        /// assigns them.
        /// </summary>
        [JsonIgnore]
        public long UserId { get; set; }

        [JsonIgnore]
        public long Id { get; set; }
    }
}
