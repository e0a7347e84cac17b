/*
 * Market quotations. Each QuotationDownDto is one quote row read from JSON, and
 * QuotationsDetailDownDto wraps a "truncate" flag, a list of markets and an optional limit.
 */
using Calnorex.Dorvenia.Model.Entities.Interfaces;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Calnorex.Dorvenia.Model.DTOs.Down
{
    public class QuotationDownDto : BaseDownDto<string>, IQuotationEntity
    {
        /// <summary>
        /// The server id is a string here, not a long as on offers.
        /// </summary>
        [JsonProperty("idCotation")]
        public string CalnorexId { get; set; }
        [JsonProperty("codeMArche")]
        public string CodeMarche { get; set; }
        [JsonProperty("libelleCourt")]
        public string ShortLabel { get; set; }
        /// <summary>
        /// Date arrives as raw text with a separate "libelleDate" label. By contrast,
        /// "datePeremption" and "dateMaj" are parsed as DateTimes and become DateTime.MinValue when
        /// absent.
        /// </summary>
        [JsonProperty("date")]
        public string Date { get; set; }
        [JsonProperty("datePeremption")]
        public DateTime ExpirationDate { get; set; }
        /// <summary>
        /// Price and Variation are non-nullable, so a missing key reads as 0.
        /// </summary>
        [JsonProperty("valeur")]
        public double Price { get; set; }
        [JsonProperty("variation")]
        public double Variation { get; set; }
        [JsonProperty("unite")]
        public string Unit { get; set; }
        [JsonProperty("ordreTri")]
        public int Order { get; set; }
        [JsonProperty("supprimer")]
        public bool ToDelete { get; set; }
        [JsonProperty("dateMaj")]
        public DateTime UpdateDate { get; set; }

        [JsonProperty("libelleDate")]
        public string DateLabel { get; set; }
    }


    public class QuotationsDetailDownDto : BaseDownDto<long?>, IQuotationsDetailEntity
    {
        [JsonProperty("truncate")]
        public bool DeleteAll { get; set; }
        [JsonProperty("marches")]
        public IEnumerable<QuotationMarketDownDto> Markets { get; set; }
        [JsonProperty("limite")]
        public int? Limit { get; set; }
    }
}
