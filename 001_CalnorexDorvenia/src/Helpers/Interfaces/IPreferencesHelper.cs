/*
 * Exposes the app's settings as read-write properties. They cover the server environment and URL,
 * the access and refresh tokens with their expiry dates, and the user mode flags. They also cover
 * the current folder and company, harvest years, user identity and device tokens. SetEnvironment
 * and SetToken take several related values in one call, while DeleteToken, SetTC and SetAgri take
 * none.
 */
using System;

namespace Calnorex.Dorvenia.Helpers.Interfaces
{
    public interface IPreferencesHelper
    {
        string Environment { get; set; }
        string ServerUrl { get; set; }
        void SetEnvironment(string environment, string serverUrl);

        string Token { get; set; }
        string RefreshToken { get; set; }
        DateTime? TokenExpirationDate { get; set; }
        DateTime? RefreshTokenExpirationDate { get; set; }
        /// <summary>
        /// Both expiry dates are nullable, so callers may pass a token without an expiry date.
        /// </summary>
        void SetToken(string token, DateTime? tokenExpirationDate, string refreshToken, DateTime? refreshTokenExpirationDate);
        void DeleteToken();

        bool IsModeAgri { get; set; }
        bool IsMultiFarming { get; set; }
        bool IsUserTC { get; set; }
        void SetTC();
        void SetAgri();

        /// <summary>
        /// Nothing selected reads back as 0, not null.
        /// </summary>
        long? SelectedFolderId { get; set; }
        long? SelectedCompanyId { get; set; }
        string SelectedCompanyName { get; set; }
        int CeretraceHarvestYear { get; set; }
        int InitialDefaultHarvestYear { get; set; }
        int SelectedDefaultHarvestYear { get; set; }
        long IdEntity { get; set; }
        long UserId { get; set; }
        string UserLogin { get; set; }
        string InstallationDeviceId { get; set; }
        string FcmToken { get; set; }
        string DatabaseName { get; set; }
        bool Sync { get; set; }
        string UserCompanyIds { get; set; }
    }
}
