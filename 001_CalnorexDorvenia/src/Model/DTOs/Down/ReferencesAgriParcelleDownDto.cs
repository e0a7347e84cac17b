using Calnorex.Dorvenia.Commons.Enums;
using Calnorex.Dorvenia.Model.Entities.Interfaces;

using Newtonsoft.Json;

using System;

namespace Calnorex.Dorvenia.Model.DTOs.Down
{
    /// <summary>
    /// Dto pour les données 'ReferenceAgriParcelleDownDto'
    /// </summary>
    public class ReferencesAgriParcelleDownDto : BaseReferenceDownDto<ReferenceAgriParcelleDownDto>
    {
    }

    /// <summary>
    /// Dto pour les données 'ReferenceAgriParcelleTo'
    /// </summary>
    public class ReferenceAgriParcelleDownDto : BaseDownDto<long>, IReferenceAgriParcelleEntity
    {
        #region Propriétés
        /// <summary>
        /// Id Calnorex (identifiant server)
        /// </summary>
        [JsonProperty("id")]
        public long CalnorexId { get; set; }

        /// <summary>
        /// Libellé 1
        /// </summary>
        [JsonProperty("libelle")]
        public string FirstLabel { get; set; }

        /// <summary>
        /// Libellé 2
        /// </summary>
        [JsonProperty("libelleSecondaire")]
        public string SecondLabel { get; set; }

        /// <summary>
        /// Année de récolte
        /// </summary>
        [JsonProperty("recolte")]
        public int? HarvestYear { get; set; }

        /// <summary>
        /// Id Culture
        /// </summary>
        [JsonProperty("idCulture")]
        public long? CultureId { get; set; }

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
