/*
 * One price line of an offer read from JSON: labels for the base, final, variation and complement
 * prices, optional numeric values and a sort position.
 */
using Calnorex.Dorvenia.Model.Entities.Interfaces;
using Newtonsoft.Json;

namespace Calnorex.Dorvenia.Model.DTOs.Down
{
    public class OfferPriceDownDto : BaseDownDto<string>, IOfferPriceEntity
    {
        /// <summary>
        /// Links the price back to its offer's CalnorexId.
        /// </summary>
        [JsonProperty("idOffre")]
        public long CalnorexOfferId { get; set; }
        [JsonProperty("libellePrix")]
        public string PriceLabel { get; set; }
        /// <summary>
        /// The numeric values are nullable, so a JSON null or a missing key leaves null rather than
        /// 0.
        /// </summary>
        [JsonProperty("pourcentage")]
        public double? Percent { get; set; }
        [JsonProperty("libellePrixBase")]
        public string BasePriceLabel { get; set; }
        [JsonProperty("valeurPrixBase")]
        public double? BasePrice { get; set; }
        [JsonProperty("valeurPrixBaseMini")]
        public double? BasePriceMini { get; set; }
        [JsonProperty("valeurPrixBaseMaxi")]
        public double? BasePriceMaxi { get; set; }
        [JsonProperty("libellePrixFinal")]
        public string FinalePriceLabel { get; set; }
        [JsonProperty("libelleVariationPrix")]
        public string VariationPriceLabel { get; set; }
        [JsonProperty("valeurVariationPrix")]
        public double? VariationPrice { get; set; }
        [JsonProperty("libellePrixComplement")]
        public string PriceLabelComplement { get; set; }
        /// <summary>
        /// Position is a non-nullable int: a missing key gives 0, and a JSON null makes Json.NET
        /// throw while reading.
        /// </summary>
        [JsonProperty("ordreTri")]
        public int Position { get; set; }
    }
}
