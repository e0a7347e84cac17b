/*
 * Login reply read from JSON, mapping the server keys onto IUserEntity properties: user and entity
 * ids, a data-reset flag, two tokens each with its own expiry, and the harvest year.
 */
using System;
using Calnorex.Dorvenia.Model.Entities.Interfaces;
using Newtonsoft.Json;
using PageUpX.Core.Entities;

namespace Calnorex.Dorvenia.Model.DTOs.Down
{
    public class LoginDownDto : IUserEntity
    {
        [JsonProperty("idUtilisateur")]
        public long Id { get; set; }
        [JsonProperty("username")]
        public string Username { get; set; }
        [JsonProperty("idEntite")]
        public long EntityId { get; set; }
        [JsonProperty("razDonnees")]
        public bool DataClean { get; set; }
        [JsonProperty("token")]
        public string Token { get; set; }
        /// <summary>
        /// Both expiry dates are non-nullable, so a missing key leaves DateTime.MinValue rather
        /// than null.
        /// </summary>
        [JsonProperty("expirationDate")]
        public DateTime TokenExpirationDate { get; set; }
        [JsonProperty("refreshToken")]
        public string RefreshToken { get; set; }
        [JsonProperty("refreshTokenExpirationDate")]
        public DateTime RefreshTokenExpirationDate { get; set; }
        [JsonProperty("recolteEnCours")]
        public int DefaultHarvestYear { get; set; }
        /// <summary>
        /// The serializer ignores this property, so it is never read from or written to JSON and
        /// stays null until other code sets it.
        /// </summary>
        [JsonIgnore]
        public string EncryptedPassword { get; set; }
    }
}
