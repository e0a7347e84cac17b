/*
 * One page of the contract list: a DeleteAll flag, the contracts, limit and page numbers, and a
 * direction display flag. It derives from BaseEntity<long?> rather than from a down DTO base.
 */
using System.Collections.Generic;
using Calnorex.Dorvenia.Model.Entities;
using Newtonsoft.Json;

namespace Calnorex.Dorvenia.Model.DTOs.Down
{
    public class ContractsDownDto : BaseEntity<long?>
    {
        [JsonProperty("truncate")] public bool DeleteAll { get; set; }
        [JsonProperty("liste")] public List<ContractDownDto> Contracts { get; set; }
        [JsonProperty("limite")] public int Limit { get; set; }
        [JsonProperty("page")] public int Page { get; set; }
        [JsonProperty("afficherSens")] public bool DisplayDirection { get; set; }
    }
}
