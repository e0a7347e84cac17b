/*
 * Opens the app's store page in the external browser: GetAppLocation picks a per-platform
 * identifier, and OpenStore builds the Google Play or iOS App Store link from it. It returns true
 * only after the browser call completes; unknown platforms, a missing identifier and any exception
 * all give false.
 */
using System;
using System.Globalization;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Calnorex.Dorvenia.Services
{
    public class StoreService : Interfaces.IStoreService
    {
        public StoreService()
        {           
        }
        public async Task<bool> OpenStore()
        {
            try
            {
                var location =  GetAppLocation();
                // GetAppLocation returns null on platforms other than Android and iOS, so those
                // end here with false.
                if (string.IsNullOrEmpty(location)) return false;
                if (Device.RuntimePlatform.Equals("Android"))
                {
                    string uri = "https://play.google.com/store/apps/details?id=" + location;
                    await Browser.OpenAsync(uri, BrowserLaunchMode.External);
                    return true;
                }
                else
                {
                    string region = RegionInfo.CurrentRegion.Name.ToLower();
                    if (Device.RuntimePlatform.Equals("iOS"))
                    {
                        string uri = "https://itunes.apple.com/" + region + "/app/" + location;
                        await Browser.OpenAsync(uri, BrowserLaunchMode.External);
                        return true;
                    }
                }
                return false;
            }
            catch(Exception)
            {
                return false;
            }
        }


        private string GetAppLocation()
        {
            if (Device.RuntimePlatform.Equals("Android"))
            {
                return AppInfo.PackageName;
            }
            else if (Device.RuntimePlatform.Equals("iOS"))
            {
                return  "<app-store-slug>/id<app-store-id>";
            }
            return null;
        }
    }
}
