/*
 * Wraps the popup page's layout pass so that any exception from the base layout is written to the
 * console and then rethrown.
 */
using System;
using Android.Content;
using Rg.Plugins.Popup.Droid.Renderers;

namespace Calnorex.Dorvenia.Droid.CustomRenderers
{
    public class CustomPopupPageRenderer : PopupPageRenderer
    {
        public CustomPopupPageRenderer(Context context) : base(context)
        {
        }

        protected override void OnLayout(bool changed, int l, int t, int r, int b)
        {
            try
            {
                base.OnLayout(changed, l, t, r, b); 
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
                // A bare throw keeps the original exception and its stack trace.
                throw;
            }
           
        }
    }
}
