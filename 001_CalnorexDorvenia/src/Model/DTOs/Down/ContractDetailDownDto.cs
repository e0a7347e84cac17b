/*
 * Detail of one contract, reached through ContractDownDto.Item and usable as an
 * IContractDetailEntity. Most values arrive as ready-made display strings, including quantity,
 * price, alert and expiration date. Available action ids, linked company ids and price objectives
 * come as nested lists.
 */
using System;
using System.Collections.Generic;
using Calnorex.Dorvenia.Model.Entities.Interfaces;
using Newtonsoft.Json;

namespace Calnorex.Dorvenia.Model.DTOs.Down
{
    public class ContractDetailDownDto : BaseDownDto<long>, IContractDetailEntity
    {
        [JsonProperty("id")] public long CalnorexId { get; set; }
        [JsonProperty("idType")] public long TypeId { get; set; }
        [JsonProperty("idSociete")] public long CompanyId { get; set; }
        [JsonProperty("libellePrincipal")] public string Title { get; set; }
        [JsonProperty("libelleQuantite")] public string Quantity { get; set; }
        [JsonProperty("libellePrix")] public string Price { get; set; }
        [JsonProperty("libelleAlerte")] public string Alert { get; set; }
        [JsonProperty("libelleCommentaire")] public string Comment { get; set; }
        [JsonProperty("ordre")] public int Position { get; set; }
        /// <summary>
        /// This is a string, unlike the DateTime expiration dates elsewhere in this folder, so it
        /// keeps whatever text the server sends, unparsed.
        /// </summary>
        [JsonProperty("datePeremption")] public string ExpirationDate { get; set; }
        [JsonProperty("dateMaj")] public DateTime UpdatedAt { get; set; }
        [JsonProperty("supprimer")] public bool ToDelete { get; set; }
        [JsonProperty("actionsDisponibles")] public IEnumerable<long> ActionIds { get; set; }
        [JsonProperty("idListeSociete")] public IEnumerable<long> ContractCompanies { get; set; }
        [JsonProperty("objectifsPrix")] public IEnumerable<ContractPriceObjectiveDownDto> PriceObjectives { get; set; }
        /// <summary>
        /// Not in the JSON; it stays null until code sets the owning contract's key.
        /// </summary>
        [JsonIgnore] public string ContractId { get; set; }
    }
}
