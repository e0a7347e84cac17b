/*
 * One delivery for a culture and company, carried in DeliveriesDownDto.Deliveries and usable as an
 * IBaseDeliveryEntity<long>. It brings server-built row labels, weight, price and quality
 * observations. Its three JSON-ignored fields stay empty until code fills them.
 */
using System;
using System.Collections.Generic;
using Calnorex.Dorvenia.Model.Entities.Interfaces;
using Newtonsoft.Json;

namespace Calnorex.Dorvenia.Model.DTOs.Down
{
    public class DeliveryDownDto : BaseDownDto<long>, IBaseDeliveryEntity<long>
    {
        [JsonProperty("id")] public long CalnorexId { get; set; }
        [JsonProperty("idCulture")] public long CultureId { get; set; }
        [JsonProperty("idSociete")] public long CompanyId { get; set; }
        [JsonProperty("quantite")] public double Quantity { get; set; }
        [JsonProperty("libelle1a")] public string FirstRowFirstLabel { get; set; }
        [JsonProperty("libelle1b")] public string FirstRowSecondLabel { get; set; }
        [JsonProperty("libelle1Couleur")] public string FirstRowColor { get; set; }
        [JsonProperty("libelle2")] public string SecondRowLabel { get; set; }
        [JsonProperty("libelle3")] public string ThirdRowLabel { get; set; }
        [JsonProperty("libellePoids")] public string Weight { get; set; }
        [JsonProperty("libellePrix")] public string Price { get; set; }
        [JsonProperty("commentaireObsQualite")] public string CommentObsQualite { get; set; }
        /// <summary>
        /// Quality observations arrive as a list, while the single-string LibelleObsQualite below
        /// is not read from JSON.
        /// </summary>
        [JsonProperty("libelleObsQualite")] public List<string> LibelleObsQualiteList { get; set; }
        [JsonProperty("date")] public DateTime Date { get; set; }
        [JsonProperty("recolte")] public int Recolte { get; set; }
        [JsonProperty("datePeremption")] public DateTime ExpirationDate { get; set; }
        [JsonProperty("supprimer")] public bool ToDelete { get; set; }
        /// <summary>
        /// None of these three come from the per-delivery JSON, and DeliveriesDownDto holds header
        /// labels and an update time at list level. They stay null or DateTime.MinValue until set.
        /// </summary>
        [JsonIgnore] public string LibelleObsQualiteEntete { get; set; }
        [JsonIgnore] public DateTime UpdatedAt { get; set; }
        [JsonIgnore] public string LibelleObsQualite { get; set; }
    }
}
