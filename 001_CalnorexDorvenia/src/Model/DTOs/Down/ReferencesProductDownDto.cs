using Calnorex.Dorvenia.Commons.Enums;
using Calnorex.Dorvenia.Model.Entities.Interfaces;

using Newtonsoft.Json;

using System;

namespace Calnorex.Dorvenia.Model.DTOs.Down
{
    /// <summary>
    /// Dto pour les données 'ReferenceProductDownDto'
    /// </summary>
    public class ReferencesProductDownDto : BaseReferenceDownDto<ReferenceProductDownDto>
    {
    }

    /// <summary>
    /// Dto pour les données 'ReferenceProductTo'
    /// </summary>
    public class ReferenceProductDownDto : IReferenceProductEntity
    {
        #region Propriétés
        /// <summary>
        /// Id Calnorex (identifiant server)
        /// </summary>
        [JsonProperty("id")]
        public long CalnorexId { get; set; }

        /// <summary>
        /// type de produit
        /// </summary>
        [JsonProperty("typeProduit")]
        public string Type { get; set; }

        /// <summary>
        /// Intitulé du produit
        /// </summary>
        [JsonProperty("libelle")]
        public string Name { get; set; }

        /// <summary>
        /// Dose mini du produit
        /// </summary>
        [JsonProperty("doseMini")]
        public double? QuantityMini { get; set; }

        /// <summary>
        /// Dose max du produit
        /// </summary>
        [JsonProperty("doseMax")]
        public double? QuantityMax { get; set; }

        /// <summary>
        /// Ordre Tri
        /// </summary>
        [JsonProperty("ordre")]
        public int Position { get; set; }

        /// <summary>
        /// Valeur non en base
        /// </summary>
        [JsonProperty("supprimer")]
        public bool ToDelete { get; set; }

        /// <summary>
        /// Date de mise à jour
        /// </summary>
        [JsonProperty("dateMaj")]
        public DateTime? UpdatedAt { get; set; }

        /// <summary>
        /// Id Calnorex (identifiant Client)
        /// </summary>
        [JsonIgnore]
        public string Id { get; set; }

        /// <summary>
        /// Id user
        /// </summary>
        [JsonIgnore]
        public long UserId { get; set; }
        #endregion
    }
}
