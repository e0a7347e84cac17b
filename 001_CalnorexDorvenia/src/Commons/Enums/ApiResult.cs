using System;

namespace Calnorex.Dorvenia.Commons.Enums
{
    /// <summary>
    /// Outcomes an API call is mapped to.
    /// </summary>
    public enum ApiResult
    {
        Success,
        ApiError,
        ServerError,
        UnknownUser,
        Exception,
        TokenExpired,
        NoInternet,
        UpgradeRequired,
        UpgradeOptionnal,
        OfferExpired,
        Unauthorized,
        /// <summary>
        /// The server does not know the resource (HTTP 404); a stored request for it is dropped.
        /// </summary>
        ResultNotFound
    }
}
