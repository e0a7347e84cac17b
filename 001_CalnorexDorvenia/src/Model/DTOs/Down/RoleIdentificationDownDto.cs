using Calnorex.Dorvenia.Commons.Enums;

using Newtonsoft.Json;

using System.Collections.Generic;

namespace Calnorex.Dorvenia.Model.DTOs.Down
{
    /// <summary>
    /// Dto pour les données 'RoleIdentificationTo'
    /// </summary>
    public class RoleIdentificationDownDto
    {
        /// <summary>
        /// Profil
        /// </summary>
        [JsonProperty("profil")]
        public string Role { get; set; }

        /// <summary>
        /// Droits
        /// </summary>
        [JsonProperty("droits")]
        public IEnumerable<PermissionDownDto> Permissions { get; set; }
    }

    /// <summary>
    /// Dto pour les données 'PermissionTo'
    /// </summary>
    public class PermissionDownDto
    {
        /// <summary>
        /// Code du droit
        /// </summary>
        [JsonProperty("code")]
        public PermissionCode Code { get; set; }
        /// <summary>
        /// Niveau du droit
        /// </summary>
        [JsonProperty("niveauDroit")]
        public PermissionAccessLevel AccessLevel { get; set; }
    }
}
