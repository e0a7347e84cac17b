/*
 * One row of the operations list: the operation's detail nested under "item", plus culture and
 * company ids, the harvest year, three sets of labels, a colour, a direction, three dates and two
 * decimal amounts.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Calnorex.Dorvenia.Model.DTOs.Down
{
    public class OperationDownDto
    {
        [JsonProperty("item")] 
        public OperationDetailsDownDto Details { get; set; }

        [JsonProperty("idCulture")]
        public long IdCulture { get; set; }

        [JsonProperty("idSociete")]
        public long IdSociete { get; set; }

        [JsonProperty("recolte")]
        public int Recolte { get; set; }

        /// <summary>
        /// The first two label keys hold lists of strings, while "libellesLigne3" holds a single
        /// string.
        /// </summary>
        [JsonProperty("libellesLigne1")]
        public List<string> LibellesLigne1 { get; set; }

        [JsonProperty("couleurLigne1")]
        public string CouleurLigne1 { get; set; }

        [JsonProperty("libellesLigne2")]
        public List<string> LibellesLigne2 { get; set; }

        [JsonProperty("isPO")]
        public bool IsPo { get; set; }

        [JsonProperty("sens")]
        public string Direction { get; set; }

        [JsonProperty("libellesLigne3")]
        public string LibellesLigne3 { get; set; }

        [JsonProperty("date")]
        public DateTime Date { get; set; }

        [JsonProperty("datePeremption")]
        public DateTime DatePeremption { get; set; }

        [JsonProperty("dateTri")]
        public DateTime DateTri { get; set; }

        /// <summary>
        /// These amounts are decimal rather than double, so they keep the exact decimal digits as
        /// parsed.
        /// </summary>
        [JsonProperty("plusValueReelle")]
        public decimal PlusValueReelle { get; set; }

        [JsonProperty("plusValuePotentielle")]
        public decimal PlusValuePotentielle { get; set; }
    }
}
