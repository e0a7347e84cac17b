/*
 * One price objective of an operation, implementing IBaseObjectifEntity<long> with a server id, a
 * company id, a label, an optional expiry and a sort position.
 */
using System;
using Calnorex.Dorvenia.Model.Entities.Interfaces;
using Calnorex.Dorvenia.Model.Entities.Interfaces.Base;
using Newtonsoft.Json;

namespace Calnorex.Dorvenia.Model.DTOs.Down
{
    public class OperationPriceObjectiveDownDto : BaseDownDto<long>, IBaseObjectifEntity<long>
    {
        [JsonProperty("id")]
        public long CalnorexId { get; set; }
        [JsonProperty("idSociete")]
        public long CompanyId { get; set; }
        [JsonProperty("libelle")]
        public string Label { get; set; }
        /// <summary>
        /// The expiry is null when the JSON carries none, while the non-nullable numbers default to
        /// 0 when absent.
        /// </summary>
        [JsonProperty("datePeremption")]
        public DateTime? ExpirationDate { get; set; }
        [JsonProperty("ordre")]
        public int Position { get; set; }
    }
}
