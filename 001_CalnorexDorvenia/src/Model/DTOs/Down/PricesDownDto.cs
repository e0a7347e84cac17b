/*
 * Price board read from JSON in three levels. The payload holds a flag, an alert label and the
 * groups, and each group has a name, a harvest year, a sort position and its price rows.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Calnorex.Dorvenia.Model.DTOs.Down
{
    public class PricesDownDto
    {
        [JsonProperty("truncate")]
        public bool DeleteAll { get; set; }

        [JsonProperty("libelleAlerte")]
        public string Alert { get; set; }

        [JsonProperty("liste")]
        public List<PricesGroupDownDto> Groups { get; set; }
    }

    public class PricesGroupDownDto
    {
        [JsonProperty("libelleGroupe")]
        public string GroupName { get; set; }

        [JsonProperty("recolte")]
        public int HarvestYear { get; set; }

        /// <summary>
        /// Groups and rows each carry their own "ordreTri" position, which reads as 0 when absent.
        /// </summary>
        [JsonProperty("ordreTri")]
        public int GroupPosition { get; set; }

        [JsonProperty("prix")]
        public List<PricesItemDownDto> Prices { get; set; }
    }

    public class PricesItemDownDto
    {
        [JsonProperty("libelle1")]
        public string FirstLabel { get; set; }

        [JsonProperty("libelle2")]
        public string SecondLabel { get; set; }

        [JsonProperty("libellePrix")]
        public string PriceLabel { get; set; }

        /// <summary>
        /// Variation is a non-nullable double, unlike the nullable values on offer prices, so a
        /// missing key gives 0.
        /// </summary>
        [JsonProperty("variation")]
        public double Variation { get; set; }

        [JsonProperty("ordreTri")]
        public int Position { get; set; }
    }
}
