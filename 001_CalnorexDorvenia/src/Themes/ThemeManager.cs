/*
 * Switches the app's colours at run time by editing Application.Current.Resources and then tinting
 * the platform status bar through the IStatusBarStyleManager service. ApplyBaseTheme swaps the
 * merged dictionaries for a fresh DorveniaTheme, while ApplyAgriTheme and ApplyTCTheme overwrite
 * the three PrimaryColor* keys with their Agri or TC counterparts, which must already resolve from
 * the application resources.
 */
using System;
using Xamarin.Forms;

namespace Calnorex.Dorvenia.Themes
{
    using Calnorex.Dorvenia.Services.Interfaces;
    using Calnorex.Dorvenia.Themes.Dorvenia;
    using Newtonsoft.Json.Linq;
  

    /// <summary>
    /// This class manages the themes for the whole app.
    /// </summary>
    public static class ThemeManager
    {
        #region Public methods
        /// <summary>
        /// Apply the base theme to the app.
        /// </summary>
        public static void ApplyBaseTheme()
        {
            var mergedDictionaries = Application.Current.Resources.MergedDictionaries;
            // A null MergedDictionaries leaves everything unchanged, status bar included.
            if (mergedDictionaries != null)
            {
                // Clearing first leaves DorveniaTheme as the only merged dictionary; any exception
                // here is swallowed and the status bar is still set.
                try
                {
                    mergedDictionaries.Clear();

                    mergedDictionaries.Add(new DorveniaTheme());
                }
                catch (Exception e)
                {
                }

                var backgroundColor =
                    (Color)Application.Current.Resources["BackgroundColor"];
                DependencyService.Get<IStatusBarStyleManager>()
                    .SetColoredStatusBar(backgroundColor.ToHex());
            }
        }

        public static void ApplyAgriTheme()
        {
            // Overwriting the shared keys lets resources and converters that look up PrimaryColor*
            // at use time switch palettes.
            Application.Current.Resources["PrimaryColorDark"] = Application.Current.Resources["AgriPrimaryColorDark"];
            Application.Current.Resources["PrimaryColor"] = Application.Current.Resources["AgriPrimaryColor"];
            Application.Current.Resources["PrimaryColorLight"] = Application.Current.Resources["AgriPrimaryColorLight"];
            
            var backgroundColor =
                (Color)Application.Current.Resources["PrimaryColorDark"];
            DependencyService.Get<IStatusBarStyleManager>()
                .SetColoredStatusBar(backgroundColor.ToHex());
        }

        public static void ApplyTCTheme()
        {
            Application.Current.Resources["PrimaryColorDark"] = Application.Current.Resources["TCPrimaryColorDark"];
            Application.Current.Resources["PrimaryColor"] = Application.Current.Resources["TCPrimaryColor"];
            Application.Current.Resources["PrimaryColorLight"] = Application.Current.Resources["TCPrimaryColorLight"];

            // TCPrimaryColorDark is the same colour PrimaryColorDark now holds.
            var backgroundColor =
                (Color)Application.Current.Resources["TCPrimaryColorDark"];
            DependencyService.Get<IStatusBarStyleManager>()
                .SetColoredStatusBar(backgroundColor.ToHex());
        }
        #endregion


    }
}
