/*
 * One price objective of a contract detail, nested in ContractDetailDownDto.PriceObjectives and
 * usable as an IBaseObjectifEntity<long>.
 */
using System;
using Calnorex.Dorvenia.Model.Entities.Interfaces.Base;
using Newtonsoft.Json;

namespace Calnorex.Dorvenia.Model.DTOs.Down
{
    public class ContractPriceObjectiveDownDto : BaseDownDto<long>, IBaseObjectifEntity<long>
    {
        [JsonProperty("id")] public long CalnorexId { get; set; }
        [JsonProperty("idSociete")] public long CompanyId { get; set; }
        [JsonProperty("libelle")] public string Label { get; set; }
        [JsonProperty("datePeremption")] public DateTime? ExpirationDate { get; set; }
        [JsonProperty("ordre")] public int Position { get; set; }
        /// <summary>
        /// Both parent keys are JSON-ignored, so they stay null and 0 until code links the
        /// objective to its detail.
        /// </summary>
        [JsonIgnore] public string ContractDetailId { get; set; }
        [JsonIgnore] public long ContractDetailCalnorexId { get; set; }
    }
}
