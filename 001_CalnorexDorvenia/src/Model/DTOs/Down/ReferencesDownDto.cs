using Calnorex.Dorvenia.Commons.Enums;
using Calnorex.Dorvenia.Model.Entities.Interfaces;

using Newtonsoft.Json;

using System;

namespace Calnorex.Dorvenia.Model.DTOs.Down
{
    /// <summary>
    /// Dto pour les données 'ReferencesTo'
    /// </summary>
    public class ReferencesDownDto : BaseReferenceDownDto<ReferenceDownDto>, IReferencesEntity
    {
        #region Propriétés
        /// <summary>
        /// Id Calnorex (identifiant Client)
        /// </summary>
        [JsonIgnore]
        public string Id { get; set; }

        /// <summary>
        /// Type de référence
        /// </summary>
        [JsonIgnore]
        public ReferenceType ReferenceType { get; set; }
        #endregion
    }

    /// <summary>
    /// Dto pour les données 'ReferenceTo'
    /// </summary>
    public class ReferenceDownDto : IReferenceEntity
    {
        #region Propriétés
        /// <summary>
        /// Id Calnorex (identifiant server)
        /// </summary>
        [JsonProperty("id")]
        public long ReferenceId { get; set; }

        /// <summary>
        /// Type de référence
        /// </summary>
        [JsonProperty("type")]
        public ReferenceType Type { get; set; }

        /// <summary>
        /// Intitulé
        /// </summary>
        [JsonProperty("libelle")]
        public string Name { get; set; }

        /// <summary>
        /// Intitulé court
        /// </summary>
        [JsonProperty("libelleCourt")]
        public string ShortName { get; set; }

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
        /// Id filière
        /// </summary>
        [JsonProperty("idFiliere")]
        public long? FiliereId { get; set; }

        /// <summary>
        /// Est secondaire
        /// </summary>
        [JsonProperty("estSecondaire")]
        public bool IsSecondary { get; set; }

        /// <summary>
        /// Nom produit sans nom filiere (sans doublon...)
        /// </summary>
        [JsonProperty("libelleSansFiliere")]
        public string NameWithoutFiliereName { get; set; }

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
