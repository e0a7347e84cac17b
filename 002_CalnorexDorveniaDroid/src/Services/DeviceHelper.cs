/*
 * Builds an identifier by appending the Android ID to the digits of the current local time's
 * ticks, so the value differs from call to call.
 */
using Calnorex.Dorvenia.Helpers.Interfaces;
using System;

using Android.Provider;
using Android.App;
using Android.OS;

namespace Calnorex.Dorvenia.Droid.Services
{
    public class DeviceHelper : IDeviceHelper
    {
        public string GetUniqueDeviceId()
        {
            return $"{DateTime.Now.Ticks}{Settings.Secure.GetString(Application.Context.ContentResolver, Settings.Secure.AndroidId)}";
        }
    }
}
