using Calnorex.Dorvenia.Model.Entities.Interfaces;

using Newtonsoft.Json;

using System;

namespace Calnorex.Dorvenia.Model.DTOs.Down
{
    /// <summary>
    /// Dto pour les données 'QuotationTo'
    /// </summary>
    public class QuotationDetailDownDto : BaseDownDto<string>, IQuotationDetailEntity
    {
        #region Propriétés
        /// <summary>
        /// Id Calnorex (identifiant server)
        /// </summary>
        [JsonProperty("idCotation")]
        public string CalnorexId { get; set; }

        /// <summary>
        /// Horaire
        /// </summary>
        [JsonProperty("horaire")]
        public string Timetable { get; set; }

        /// <summary>
        /// Prix du marché
        /// </summary>
        [JsonProperty("valeur")]
        public double Value { get; set; }

        /// <summary>
        /// Variation
        /// </summary>
        [JsonProperty("variation")]
        public double Variation { get; set; }

        /// <summary>
        /// Ouverture
        /// </summary>
        [JsonProperty("ouverture")]
        public double Opening { get; set; }

        /// <summary>
        /// Minimum
        /// </summary>
        [JsonProperty("min")]
        public double Minimum { get; set; }

        /// <summary>
        /// Maximum
        /// </summary>
        [JsonProperty("max")]
        public double Maximum { get; set; }

        /// <summary>
        /// Volume
        /// </summary>
        [JsonProperty("volume")]
        public long Volume { get; set; }

        /// <summary>
        /// Po
        /// </summary>
        [JsonProperty("po")]
        public long Po { get; set; }

        /// <summary>
        /// Date et heure
        /// </summary>
        [JsonProperty("dateHeure")]
        public DateTime Date { get; set; }

        /// <summary>
        /// Code Marché
        /// </summary>
        [JsonProperty("codeMarche")]
        public string MarketCode { get; set; }

        /// <summary>
        /// Valeur non en base
        /// </summary>
        [JsonProperty("supprimer")]
        public bool ToDelete { get; set; }

        /// <summary>
        /// Date de mise à jour
        /// </summary>
        [JsonProperty("dateMaj")]
        public DateTime UpdatedAt { get; set; }

        /// <summary>
        /// Id de la table parent (pas de DaoAttribut)
        /// </summary>
        [JsonIgnore]
        public string QuotationsId { get; set; }

        /// <summary>
        /// Marché fermé
        /// </summary>
        [JsonIgnore]
        public bool IsMarketClosed { get; set; }


        /// <summary>
        ///  Date fermeture du marché
        /// </summary>
        [JsonIgnore]
        public string MarketClosedDate { get; set; }
        #endregion
    }
}
