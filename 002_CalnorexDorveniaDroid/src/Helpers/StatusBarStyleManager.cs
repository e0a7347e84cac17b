/*
 * Colours the Android status bar from a hex string on API 23 and later, doing the window work on
 * the main thread; Hide and Show do nothing.
 */
using Android.Views;
using Android.Graphics;
using Android.OS;

using Rg.Plugins.Popup.Pages;

using Xamarin.Forms;

using Calnorex.Dorvenia.Services.Interfaces;

using Color = Android.Graphics.Color;

namespace Calnorex.Dorvenia.Droid.Helpers
{
    public class StatusBarStyleManager : IStatusBarStyleManager
    {
        private WindowManagerFlags _originalFlags;

        public void SetColoredStatusBar(string hexColor)
        {
            if (Build.VERSION.SdkInt >= BuildVersionCodes.M)
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    var window = this.GetCurrentWindow();

                    var flags = StatusBarVisibility.Visible;
                    // StatusBarVisibility.Visible is zero, so this clears any system UI flags set
                    // earlier on the decor view.
                    window.DecorView.SystemUiVisibility = flags;

                    GetCurrentWindow().ClearFlags(WindowManagerFlags.Fullscreen);
                    // ParseColor accepts forms such as #RRGGBB or #AARRGGBB and throws on anything
                    // else, inside this main-thread callback.
                    window.SetStatusBarColor(Color.ParseColor(hexColor));
                });
            }
        }

        private Window GetCurrentWindow()
        {
            var window = Plugin.CurrentActivity.CrossCurrentActivity.Current.Activity.Window;

            // Translucent status has to be cleared and DrawsSystemBarBackgrounds added, or
            // SetStatusBarColor shows no effect.
            window.ClearFlags(WindowManagerFlags.TranslucentStatus);
            window.AddFlags(WindowManagerFlags.DrawsSystemBarBackgrounds);

            return window;
        }

        public void Hide()
        {
        }

        public void Show()
        {

        }
    }
}
