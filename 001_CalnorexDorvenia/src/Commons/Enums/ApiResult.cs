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
        Unauthorized
    }
}
