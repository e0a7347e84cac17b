/*
 * One operation's detail read from JSON. Most fields are labels kept under their server key names,
 * alongside a company id, a company id list, the available action ids and the price objectives.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Calnorex.Dorvenia.Model.DTOs.Down
{
    public class OperationDetailsDownDto
    {
        [JsonProperty("id")]
        public long Id { get; set; }
        [JsonProperty("idType")]
        public long IdType { get; set; }
        [JsonProperty("idListeSociete")]
        public IEnumerable<long> OperationCompanies { get; set; }
        /// <summary>
        /// IdSociete is a non-nullable long, read separately from the list in "idListeSociete".
        /// </summary>
        [JsonProperty("idSociete")]
        public long IdSociete { get; set; }
        [JsonProperty("libellePrincipal")]
        public string LibellePrincipal { get; set; }
        [JsonProperty("libelleQuantite")]
        public string LibelleQuantite { get; set; }
        [JsonProperty("libellePrix")]
        public string LibellePrix { get; set; }
        [JsonProperty("libelleAlerte")]
        public string LibelleAlerte { get; set; }
        [JsonProperty("libelleCommentaire")]
        public string LibelleCommentaire { get; set; }
        [JsonProperty("ordre")]
        public int Ordre { get; set; }
        /// <summary>
        /// DatePeremption is a non-nullable DateTime: a missing key gives DateTime.MinValue and a
        /// JSON null fails while reading. DateMaj stays a raw string.
        /// </summary>
        [JsonProperty("datePeremption")]
        public DateTime DatePeremption { get; set; }
        [JsonProperty("dateMaj")]
        public string DateMaj { get; set; }
        [JsonProperty("supprimer")]
        public bool Supprimer { get; set; }
        [JsonProperty("actionsDisponibles")]
        public IEnumerable<long> ActionIds { get; set; }
        [JsonProperty("objectifsPrix")]
        public IEnumerable<OperationPriceObjectiveDownDto> ObjectifsPrix { get; set; }
    }
}
