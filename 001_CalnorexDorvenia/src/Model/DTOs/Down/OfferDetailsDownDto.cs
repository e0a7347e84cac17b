/*
 * Holds one offer's full detail as read from JSON: the offer's own fields, its prices from "prix"
 * and its form elements from "proprietes". Each price and each form element is its own DTO type.
 */
using System;
using System.Collections.Generic;
using Calnorex.Dorvenia.Model.Entities.Interfaces;
using Newtonsoft.Json;

namespace Calnorex.Dorvenia.Model.DTOs.Down
{
    /// <summary>
    /// Full offer with prices and form fields. CalnorexId is the server id, separate from the base
    /// id.
    /// </summary>
    public class OfferDetailsDownDto : BaseDownDto<long>, IOfferDetailsEntity
    {
        [JsonProperty("id")]
        public long CalnorexId { get; set; }
        [JsonProperty("idType")]
        public long TypeId { get; set; }
        [JsonProperty("libelle")]
        public string Name { get; set; }
        [JsonProperty("libelleDesc")]
        public string Description { get; set; }
        [JsonProperty("obsQualite")]
        public string QualityDescription { get; set; }
        /// <summary>
        /// The quantity, its two bounds and the step are nullable, so a missing or null key gives
        /// null rather than 0.
        /// </summary>
        [JsonProperty("quantite")]
        public double? Quantity { get; set; }
        [JsonProperty("quantiteMin")]
        public double? QuantityMini { get; set; }
        [JsonProperty("quantiteMax")]
        public double? QuantityMaxi { get; set; }
        [JsonProperty("surfaceRendement")]
        public bool HaveSurfaceRendement { get; set; }
        /// <summary>
        /// The expiry also stays null when absent, unlike the non-nullable flags around it, which
        /// fall back to false.
        /// </summary>
        [JsonProperty("datePeremption")]
        public DateTime? ExpirationDate { get; set; }
        [JsonProperty("putDiffere")]
        public bool IsDefferedAvailable { get; set; }
        [JsonProperty("pas")]
        public double? ModificationStep { get; set; }
        [JsonProperty("prix")]
        public IEnumerable<OfferPriceDownDto> Prices { get; set; }
        [JsonProperty("proprietes")]
        public IEnumerable<OfferFormElementDownDto> FormElements { get; set; }
    }
}
