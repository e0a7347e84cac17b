using System.Collections.Generic;

using Newtonsoft.Json;

namespace Calnorex.Dorvenia.Model.DTOs
{
    /// <summary>
    /// The reply wrapper for the server. Errors, warnings and informations are keyed dictionaries
    /// and stay null when the JSON leaves them out.
    /// </summary>
    public class BaseDto<T>
        where T : class
    {
        #region Properties

        /// <summary>
        /// Récupère les erreurs rencontrées lors de la requête HTTP
        /// </summary>
        [JsonProperty("errors")]
        public Dictionary<string, string> Errors { get; set; }

        /// <summary>
        /// Récupère les warnings retournées lors de la requête HTTP
        /// </summary>
        [JsonProperty("warnings")]
        public Dictionary<string, string> Warnings { get; set; }

        /// <summary>
        /// Récupère les informations retournées lors de la requête HTTP
        /// </summary>
        [JsonProperty("informations")]
        public Dictionary<string, string> Informations { get; set; }

        /// <summary>
        /// Récupère les résultats à partir de la requête HTTP
        /// </summary>
        [JsonProperty("result")]
        public T Result { get; set; }

    #endregion
  }
}
