/*
 * Typed wrapper over Xamarin.Essentials Preferences that keeps session, user and selection
 * settings between launches. Each property reads its key with a default for the unsaved case and
 * writes straight back, so nothing is cached and every get reads storage. SetToken and DeleteToken
 * change the credential settings together, and SetTC and SetAgri switch the user mode. The key
 * strings are literals that must match PreferencesKey.
 */
using Calnorex.Dorvenia.Helpers.Interfaces;
using System;
using Xamarin.Essentials;
namespace Calnorex.Dorvenia.Helpers
{
    public class PreferencesHelper : IPreferencesHelper
    {
        public string Environment
        {
            get
            {
                // Falls back to Settings.Environment until a value is saved. ServerUrl does the
                // same with Settings.HttpClientBaseAddress, and SetEnvironment below sets both.
                return Preferences.Get("Environment", Commons.Settings.Environment);
            }
            set
            {
                Preferences.Set("Environment", value);
            }
        }
        public string ServerUrl
        {
            get
            {
                return Preferences.Get("ServerUrl", Commons.Settings.HttpClientBaseAddress);
            }
            set
            {
                Preferences.Set("ServerUrl", value);
            }
        }

        public void SetEnvironment(string environment, string serverUrl)
        {
            Environment = environment;
            ServerUrl = serverUrl;
        }

        public string Token { 
            get { 
                return Preferences.Get("Token", string.Empty); 
            } 
            set { 
                Preferences.Set("Token", value); 
            } 
        }

        public string RefreshToken
        {
            get
            {
                return Preferences.Get("RefreshToken", string.Empty);
            }
            set
            {
                Preferences.Set("RefreshToken", value);
            }
        }

        /// <summary>
        /// Never null on read. With nothing saved, or after null was set, the getter returns
        /// default DateTime, because the setter stores null as DateTime.MinValue through
        /// GetValueOrDefault.
        /// </summary>
        public DateTime? TokenExpirationDate 
        {
            get 
            { 
                return Preferences.Get("TokenExpirationDate", new DateTime());
            }
            set 
            { 
                Preferences.Set("TokenExpirationDate", value.GetValueOrDefault());
            }
        }

        public DateTime? RefreshTokenExpirationDate
        {
            get
            {
                return Preferences.Get("RefreshTokenExpirationDate", new DateTime());
            }
            set
            {
                Preferences.Set("RefreshTokenExpirationDate", value.GetValueOrDefault());
            }
        }

        public void SetToken(string token, DateTime?tokenExpirationDate, string refreshToken, DateTime?refreshTokenExpirationDate)
        {
            Token = token;
            // Saves each expiry five minutes early; for example, an expiry of 12:00 is saved as
            // 11:55, leaving a five-minute margin before the time that was passed in. A null
            // expiry ends up saved as DateTime.MinValue.
            TokenExpirationDate = tokenExpirationDate.HasValue ? tokenExpirationDate.Value.AddMinutes(-5) : (DateTime?)null;
            RefreshToken = refreshToken;
            RefreshTokenExpirationDate = refreshTokenExpirationDate.HasValue ? refreshTokenExpirationDate.Value.AddMinutes(-5) : (DateTime?)null;
        }

        /// <summary>
        /// Clears both tokens to empty strings. Afterwards the expiry dates read back as
        /// DateTime.MinValue, not null.
        /// </summary>
        public void DeleteToken()
        {
            Token = string.Empty;
            TokenExpirationDate = null;
            RefreshToken = string.Empty;
            RefreshTokenExpirationDate = null;
        }

        public bool IsUserTC
        {
            get 
            { 
                return Preferences.Get("IsUserTC", false); 
            }
            set 
            { 
                Preferences.Set("IsUserTC", value); 
            }
        }
        public bool IsModeAgri
        {
            get
            {
                // Agri mode is assumed when never set, while IsUserTC defaults to false, so a
                // fresh install reads as a non-TC agri user.
                return Preferences.Get("IsModeAgri", true);
            }
            set
            {
                Preferences.Set("IsModeAgri", value);
            }
        }

        public long? SelectedFolderId
        {
            get
            {             
                // Stores null as 0 and returns 0 when unset, so a cleared value reads back as 0,
                // never null. SelectedCompanyId behaves the same way under the key
                // "SelectedFarmId".
                return Preferences.Get("SelectedFolderId", default(long));
            }
            set
            {
                Preferences.Set("SelectedFolderId", value.GetValueOrDefault());
            }
        }

        public long? SelectedCompanyId
        {
            get
            {
                return Preferences.Get("SelectedFarmId", default(long));
            }
            set
            {
                Preferences.Set("SelectedFarmId", value.GetValueOrDefault());
            }
        }

        public string SelectedCompanyName
        {
            get
            {
                return Preferences.Get("SelectedFarmName", string.Empty);
            }
            set
            {
                Preferences.Set("SelectedFarmName", value);
            }
        }
        /// <summary>
        /// Switches to TC mode and wipes the agri selection. The folder and company ids become 0,
        /// the company name and company id list become empty, and the selected harvest year returns
        /// to the initial one.
        /// </summary>
        public void SetTC()
        {
            IsUserTC = true;
            IsModeAgri = false;
            SelectedFolderId = null;
            SelectedCompanyId = null;
            SelectedCompanyName = string.Empty;
            UserCompanyIds = string.Empty;
            SelectedDefaultHarvestYear = InitialDefaultHarvestYear;
        }
        /// <summary>
        /// Only flips the two mode flags; any folder, company or harvest-year selection saved
        /// earlier stays in place.
        /// </summary>
        public void SetAgri()
        {
            IsUserTC = false;
            IsModeAgri = true;
        }

        public int InitialDefaultHarvestYear
        {
            get
            {
                // With nothing saved, each read returns the current calendar year, so this default
                // changes at a new year until a value is stored.
                return Preferences.Get("InitialDefaultHarvestYear", System.DateTime.Now.Year);
            }
            set
            {
                Preferences.Set("InitialDefaultHarvestYear", value);
            }
        }

        public int SelectedDefaultHarvestYear
        {
            get
            {
                // Falls back through InitialDefaultHarvestYear, so with neither value saved it
                // reads the current year. CeretraceHarvestYear uses the same chain.
                return Preferences.Get("SelectedDefaultHarvestYear", InitialDefaultHarvestYear);
            }
            set
            {
                Preferences.Set("SelectedDefaultHarvestYear", value);
            }
        }

        public int CeretraceHarvestYear
        {
            get
            {
                return Preferences.Get("CeretraceHarvestYear", InitialDefaultHarvestYear);
            }
            set
            {
                Preferences.Set("CeretraceHarvestYear", value);
            }
        }

        public long IdEntity
        {
            get
            {
                // Stored under "IdEntite", the key that PreferencesKey.IdEntity names. An unset
                // value reads as 0, as UserId does.
                return Preferences.Get("IdEntite", default(long));
            }
            set
            {
                Preferences.Set("IdEntite", value);
            }
        }

        public long UserId
        {
            get
            {
                return Preferences.Get("UserId", default(long));
            }
            set
            {
                Preferences.Set("UserId", value);
            }
        }

        public string UserLogin { 
            get
            {
                return Preferences.Get("UserLogin", string.Empty);
            }
            set
            {
                Preferences.Set("UserLogin", value);
            }
        }
        
        public string InstallationDeviceId
        {
            get
            {
                return Preferences.Get("InstallationDeviceId", string.Empty);
            }
            set
            {
                Preferences.Set("InstallationDeviceId", value);
            }
        }

        public string FcmToken
        {
            get
            {
                return Preferences.Get("FcmToken", string.Empty);
            }
            set
            {
                Preferences.Set("FcmToken", value);
            }
        }

        public string DatabaseName
        {
            get
            {
                return Preferences.Get("DatabaseName", string.Empty);
            }
            set
            {
                Preferences.Set("DatabaseName", value);
            }
        }

        public bool Sync
        {
            get
            {
                // Reads true until it is explicitly set to false.
                return Preferences.Get("Sync", true);
            }
            set
            {
                Preferences.Set("Sync", value);
            }
        }

        public string UserCompanyIds
        {
            get
            {
                // Kept as one string under the key "SelectedCompanyIds". SetTC empties it, and its
                // format is left to callers.
                return Preferences.Get("SelectedCompanyIds", string.Empty);
            }
            set
            {
                Preferences.Set("SelectedCompanyIds", value);
            }
        }

        public bool IsMultiFarming
        {
            get
            {
                return Preferences.Get("IsMultiFarming", false);
            }
            set
            {
                Preferences.Set("IsMultiFarming", value);
            }
        }
    }
}
