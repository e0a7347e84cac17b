/*
 * A page of operations read from JSON: three title labels, a "truncate" flag, the operation rows,
 * and the "limite" and "page" numbers.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Calnorex.Dorvenia.Model.DTOs.Down
{
    public class OperationsDownDto
    {
        [JsonProperty("libelleTitre1")]
        public string LibelleTitre1 { get; set; }

        [JsonProperty("libelleTitre2")]
        public string LibelleTitre2 { get; set; }

        [JsonProperty("libelleTitre3")]
        public string LibelleTitre3 { get; set; }

        [JsonProperty("truncate")]
        public bool DeleteAll { get; set; }

        [JsonProperty("liste")]
        public List<OperationDownDto> Operations { get; set; }

        /// <summary>
        /// Limite and Page are non-nullable ints, so a payload without them gives 0.
        /// </summary>
        [JsonProperty("limite")]
        public int Limite { get; set; }

        [JsonProperty("page")]
        public int Page { get; set; }
    }
}
