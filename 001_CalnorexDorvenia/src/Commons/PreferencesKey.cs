/*
 * Names of the keys under which user and session settings are saved. Most values equal the member
 * name through nameof, but four do not: SelectedCompanyId is "SelectedFarmId", UserCompanyIds is
 * "SelectedCompanyIds", SelectedCompanyName is "SelectedFarmName" and IdEntity is "IdEntite".
 */
using System;

namespace Calnorex.Dorvenia.Commons
{
    public class PreferencesKey
    {
        public const string Environment = nameof(Environment);
        public const string Token = nameof(Token);
        public const string RefreshToken = nameof(RefreshToken);
        public const string TokenExpirationDate = nameof(TokenExpirationDate);
        public const string RefreshTokenExpirationDate = nameof(RefreshTokenExpirationDate);
        public const string SelectedFolderId = nameof(SelectedFolderId);
        /// <summary>
        /// PreferencesHelper reads and writes these same strings as literals. Changing a value on
        /// one side only leaves data saved under the old key unread.
        /// </summary>
        public const string SelectedCompanyId = "SelectedFarmId";
        public const string UserCompanyIds = "SelectedCompanyIds";
        public const string SelectedCompanyName = "SelectedFarmName";
        public const string IsModeAgri = nameof(IsModeAgri);
        public const string IsMultiFarming = nameof(IsMultiFarming);
        public const string IsUserTC = nameof(IsUserTC);
        public const string IdEntity = "IdEntite";
        public const string UserId = nameof(UserId);
        public const string InstallationDeviceId = nameof(InstallationDeviceId);
        public const string ServerUrl = nameof(ServerUrl);
        public const string UserLogin = nameof(UserLogin);
        public const string DatabaseName = nameof(DatabaseName);
        public const string CeretraceHarvestYear = nameof(CeretraceHarvestYear);
        public const string SelectedDefaultHarvestYear = nameof(SelectedDefaultHarvestYear);
        public const string InitialDefaultHarvestYear = nameof(InitialDefaultHarvestYear);
        public const string FcmToken = nameof(FcmToken);
        public const string Sync = nameof(Sync);
    }
}
