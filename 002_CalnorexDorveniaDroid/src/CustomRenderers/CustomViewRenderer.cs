/*
 * Subclasses the AppCompat navigation page renderer only to run its measure pass inside a
 * catch-all.
 */
using System;
using Android.Content;
using Android.Provider;
using Android.Views.InputMethods;

using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xamarin.Forms.Platform.Android.AppCompat;

namespace Calnorex.Dorvenia.Droid.CustomRenderers
{
    public class CustomViewRenderer : Xamarin.Forms.Platform.Android.AppCompat.NavigationPageRenderer
    {
        public CustomViewRenderer(Context context) : base(context)
        {
        }

        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            try
            {
                // Any exception thrown while measuring is discarded without logging, so the
                // failure reaches neither callers nor the console.
                base.OnMeasure(widthMeasureSpec, heightMeasureSpec);
            }
            catch (Exception)
            {
            }
        }
    }
}
