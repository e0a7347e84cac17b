/*
 * One contract row for a culture, company and harvest year, usable as an IContractEntity, with its
 * detail nested in Item. It carries raw quantities as doubles alongside labels, colours and a
 * red-price flag built by the server for display.
 */
using System;
using System.Collections.Generic;
using Calnorex.Dorvenia.Model.Entities.Interfaces;
using Newtonsoft.Json;

namespace Calnorex.Dorvenia.Model.DTOs.Down
{
    public class ContractDownDto : BaseDownDto<long>, IContractEntity
    {
        [JsonProperty("item")] public ContractDetailDownDto Item { get; set; }
        [JsonProperty("idCulture")] public long CultureId { get; set; }
        [JsonProperty("idSociete")] public long CompanyId { get; set; }
        /// <summary>
        /// A long here, whereas the other DTOs in this folder hold harvest years as int or int?.
        /// </summary>
        [JsonProperty("recolte")] public long HarvestYear { get; set; }
        [JsonProperty("qteContrat")] public double ContractQty { get; set; }
        [JsonProperty("qteLivree")] public double DeliveredQty { get; set; }
        [JsonProperty("qteRAL")] public double RalQty { get; set; }
        [JsonProperty("libelle")] public string Label { get; set; }
        [JsonProperty("libelleCouleur")] public string LabelColor { get; set; }
        [JsonProperty("libelleQteContrat")] public string ContractQtyLabel { get; set; }
        [JsonProperty("libelleDate")] public string DateLabel { get; set; }
        [JsonProperty("libellePrix")] public string PriceLabel { get; set; }
        [JsonProperty("libellePrixCouleur")] public string PriceLabelColor { get; set; }
        [JsonProperty("prixRouge")] public bool RedPrice { get; set; }
        /// <summary>
        /// Third-row labels arrive as a list, while LabelRow3 below is JSON-ignored and stays null
        /// until code fills it.
        /// </summary>
        [JsonProperty("libellesLigne3")] public IEnumerable<string> ListLabelRow3 { get; set; }
        /// <summary>
        /// Non-nullable, so a missing key leaves DateTime.MinValue; the same holds for
        /// ExpirationDate.
        /// </summary>
        [JsonProperty("date")] public DateTime Date { get; set; }
        [JsonProperty("datePeremption")] public DateTime ExpirationDate { get; set; }
        [JsonProperty("sens")] public string Direction { get; set; }
        [JsonIgnore] public string LabelRow3 { get; set; }
    }
}
