/*
 * One delivery summary card per culture, carried in DeliveriesSummaryDownDto.Cartes. It holds
 * quantity totals as doubles, four display strings, a colour, a sort order and a percentage, plus
 * a delete flag and an optional harvest year. It implements no entity interface and has no base
 * class.
 */
using System;
using Newtonsoft.Json;

namespace Calnorex.Dorvenia.Model.DTOs.Down
{
    public class DeliveriesSummaryCardDownDto
    {
        [JsonProperty("idCulture")] public long IdCulture { get; set; }
        [JsonProperty("qteTotal")] public double QteTotal { get; set; }
        [JsonProperty("qteLivre")] public double QteLivre { get; set; }
        [JsonProperty("qteDepot")] public double QteDepot { get; set; }
        [JsonProperty("qteALivrer")] public double QteALivrer { get; set; }
        [JsonProperty("qteReste")] public double QteReste { get; set; }
        /// <summary>
        /// The keys libelle1 to libelle4 map in order to label, value, label, value.
        /// </summary>
        [JsonProperty("libelle1")] public string PotentialAverageLabel { get; set; }
        [JsonProperty("libelle2")] public string PotentialAverage { get; set; }
        [JsonProperty("libelle3")] public string CaSecuredLabel { get; set; }
        [JsonProperty("libelle4")] public string CaSecured { get; set; }
        [JsonProperty("couleur")] public string Color { get; set; }
        [JsonProperty("ordreTri")] public int Order { get; set; }
        /// <summary>
        /// Nullable, unlike DeliveryDownDto.ExpirationDate, so a missing key stays null.
        /// </summary>
        [JsonProperty("datePeremption")] public DateTime? DatePeremption { get; set; }
        [JsonProperty("pourcentage")] public int Pourcentage { get; set; }
        [JsonProperty("supprimer")] public bool ToDelete { get; set; }
        [JsonProperty("recolte")] public int? HarvestYear { get; set; }
    }
}
