/*
 * Compile-time configuration constants: stack timing and error limits, the HTTP timeout, and the
 * defaults that PreferencesHelper falls back to for Environment and ServerUrl when none is saved.
 */
using System;

namespace Calnorex.Dorvenia.Commons
{
    public class Settings
    {
        
        public const int HoursToKeepElementInStack = 1;
        /// <summary>
        /// This value is in seconds, while HoursToKeepElementInStack is in hours, so convert units
        /// before comparing the two.
        /// </summary>
        public const int SecondsIntervalBetweenStackRequest = 30;
        public const int MaxStackErrorCount = 10;
        public const int HttpTimeoutInMinutes = 10;
        public const string HttpClientBaseAddress = "https://api-mobile.example";
        public const string Environment = "production";
        public const string CeretraceName = "Saisir un cérétrace";
        public const string CeretraceUserName = "Ajouter un utilisateur cérétrace";
        public const string AppleStoreLink = "sample-app/id0000000000";
        public const string AppCenterAndroid = "YOUR_APPCENTER_ANDROID_APP_SECRET";
        public const string AppCenterIos = "YOUR_APPCENTER_IOS_APP_SECRET";
    }
}
