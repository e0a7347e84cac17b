using Calnorex.Dorvenia.Commons.Enums;
using Calnorex.Dorvenia.Model.Entities.Interfaces;

using Newtonsoft.Json;

using System;

namespace Calnorex.Dorvenia.Model.DTOs.Down
{
    /// <summary>
    /// Dto pour les données 'ReferencesQuotationDownDto'
    /// </summary>
    public class ReferencesQuotationDownDto : BaseReferenceDownDto<ReferenceCotationDownDto>, IReferencesCotationEntity
    {
        /// <summary>
        /// Identifiant
        /// </summary>
        [JsonIgnore]
        public long Id { get; set; }
    }

    /// <summary>
    /// Dto pour les données 'ReferenceCotationDownDto'
    /// </summary>
    public class ReferenceCotationDownDto : IReferenceQuotationEntity
    {
        #region Propriétés
        /// <summary>
        /// Id Calnorex (identifiant server)
        /// </summary>
        [JsonProperty("idCotation")]
        public string Id { get; set; }

        /// <summary>
        /// Code Marché
        /// </summary>
        [JsonProperty("codeMarche")]
        public string MarketCode { get; set; }

        /// <summary>
        /// Intitulé de la cotation
        /// </summary>
        [JsonProperty("libelleCourt")]
        public string ShortName { get; set; }

        /// <summary>
        /// Intitulé du marché
        /// </summary>
        [JsonProperty("libelleMarche")]
        public string MarketName { get; set; }

        /// <summary>
        /// Ordre Tri
        /// </summary>
        [JsonProperty("ordreTri")]
        public int Position { get; set; }

        /// <summary>
        /// Date de péremption
        /// </summary>
        [JsonProperty("datePeremption")]
        public DateTime ExpirationDate { get; set; }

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
        /// Id user
        /// </summary>
        [JsonIgnore]
        public long UserId { get; set; }
        #endregion
    }
}
