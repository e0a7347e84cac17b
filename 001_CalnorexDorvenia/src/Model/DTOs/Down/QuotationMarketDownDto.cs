using Calnorex.Dorvenia.Commons.Enums;

using Newtonsoft.Json;

using System.Collections.Generic;

namespace Calnorex.Dorvenia.Model.DTOs.Down
{
    /// <summary>
    /// Dto pour les données 'MarcheCotationTo'
    /// </summary>
    public class QuotationMarketDownDto
    {
        /// <summary>
        /// Code Marché
        /// </summary>
        [JsonProperty("codeMarche")]
        public string MarketCode { get; set; }

        /// <summary>
        /// Marché clôturé
        /// </summary>
        [JsonProperty("cloture")]
        public bool IsClosed { get; set; }

        /// <summary>
        /// Date de clôture
        /// </summary>
        [JsonProperty("dateCloture")]
        public string Date { get; set; }

        /// <summary>
        /// Détail des cotations
        /// </summary>
        [JsonProperty("detail")]
        public IEnumerable<QuotationDetailDownDto> Details { get; set; }
    }
}
