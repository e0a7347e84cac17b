using Calnorex.Dorvenia.Commons.Enums;

using System.Collections.Generic;

namespace Calnorex.Dorvenia.Model.BusinessModel
{
    /// <summary>
    /// Généric DataResult
    /// </summary>
    /// <typeparam name="T">Type of result</typeparam>
    public class DataResult<T> where T : class
    {
        /// <summary>
        /// Only the API result is required; result and message dictionaries default to null, so
        /// readers must check for null.
        /// </summary>
        public DataResult(ApiResult apiResult, T result = null, Dictionary<string, string> errors = null, Dictionary<string, string> warnings = null, Dictionary<string, string> informations = null)
        {
            ApiResult = apiResult;
            Errors = errors;
            Warnings = warnings;
            Informations = informations;
            Result = result;
        }

        /// <summary>
        /// Resultat de l'api : ApiResult.Success / ApiResult.Failed
        /// </summary>
        public ApiResult ApiResult { get; set; }
        /// <summary>
        /// Informational messages, keyed like the errors and warnings.
        /// </summary>
        public Dictionary<string, string> Informations { get; set; }

        /// <summary>
        /// Liste des warnings
        /// </summary>
        public Dictionary<string, string> Warnings { get; set; }

        /// <summary>
        /// Liste des erreurs
        /// </summary>
        public Dictionary<string, string> Errors { get; set; }

        /// <summary>
        /// Resultat à passer
        /// </summary>
        public T Result { get; set; }
    }
}
