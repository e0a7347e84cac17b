/*
 * Exports a renderer for every plain Xamarin.Forms Entry that whitens the native background
 * according to API level, switches numeric keyboards to decimal input and selects all text when
 * the field gains focus.
 */
using Calnorex.Dorvenia.Droid.CustomRenderers;
using Android.Content;
using Android.Graphics;

using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

using Color = Android.Graphics.Color;

[assembly: ExportRenderer(typeof(Entry), typeof(CustomEntryRenderer))]

namespace Calnorex.Dorvenia.Droid.CustomRenderers
{
    public class CustomEntryRenderer : EntryRenderer
    {
        private string _text;

        public CustomEntryRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Entry> e)
        {
            base.OnElementChanged(e);

            if (Control == null || e.NewElement == null)
                return;

            if ((int)global::Android.OS.Build.VERSION.SdkInt >= 21)
                Control.BackgroundTintList = Android.Content.Res.ColorStateList.ValueOf(Color.White);
            else
                Control.Background.SetColorFilter(new BlendModeColorFilter(Color.White, BlendMode.SrcIn));

            // Decimal input allows digits and a decimal point, but without the signed flag it
            // allows no minus sign.
            if ((e.NewElement).Keyboard == Keyboard.Numeric)
            {
                Control.InputType = Android.Text.InputTypes.ClassNumber | Android.Text.InputTypes.NumberFlagDecimal;
            }

            // Selecting all on focus lets the next keystroke replace the whole existing value.
            Control.SetSelectAllOnFocus(true);
        }
    }
}
