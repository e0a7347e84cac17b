/*
 * Gives each BorderedCustomEntry on Android a filled, stroked, rounded background built from the
 * element's own colour, width and radius properties, along with fixed padding, vertical centring,
 * an optional leading drawable, decimal input for numeric keyboards and select-all on focus. All
 * of this is applied once in OnElementChanged, after the base renderer has created the native
 * EditText.
 */
using System;
using Android.Content;
using Android.Graphics.Drawables;
using Android.Text;
using Android.Util;
using Android.Views;
using Calnorex.Dorvenia.CustomControls;
using Calnorex.Dorvenia.Droid.CustomRenderers;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(BorderedCustomEntry), typeof(CustomBorderedEntryRenderer))]
namespace Calnorex.Dorvenia.Droid.CustomRenderers
{
    public class CustomBorderedEntryRenderer : EntryRenderer
    {
        public CustomBorderedEntryRenderer(Context context) : base(context) { }

        protected override void OnElementChanged(ElementChangedEventArgs<Entry> e)
        {
            base.OnElementChanged(e);

            if (Control == null)
                return;

            // Returns early on teardown, where NewElement is null, and for any element that is not
            // a BorderedCustomEntry.
            if (!(e.NewElement is BorderedCustomEntry borderedCustomEntry))
                return;

            GradientDrawable gd = new GradientDrawable();
            gd.SetShape(ShapeType.Rectangle);
            gd.SetColor(borderedCustomEntry.BackgroundColorCustom.ToAndroid());
            // Stroke width goes through as raw pixels, while the corner radius goes through
            // DpToPixels; for example, a CornerRadius of 8 on a 2.0-density screen becomes 16 px.
            gd.SetStroke(borderedCustomEntry.BorderWidth, borderedCustomEntry.BorderColor.ToAndroid());
            gd.SetCornerRadius(DpToPixels(this.Context, Convert.ToSingle(borderedCustomEntry.CornerRadius)));

            Control.Background = gd;

            Control.Gravity = GravityFlags.CenterVertical;
            Control.SetPadding(20, 20, 20, 20);

            if (!string.IsNullOrEmpty(borderedCustomEntry.ImageCustom))
            {
                // ImageCustom must match a field name in Resource.Drawable, or GetField returns
                // null and this line throws.
                int resourceId = (int)typeof(Resource.Drawable).GetField(borderedCustomEntry.ImageCustom).GetValue(null);
                Control.SetCompoundDrawablesWithIntrinsicBounds(resourceId, 0, 0, 0);

                Control.CompoundDrawablePadding = Control.CompoundDrawablePadding + 10;
            }

            if ((e.NewElement).Keyboard == Keyboard.Numeric)
            {
                Control.InputType = InputTypes.ClassNumber | InputTypes.NumberFlagDecimal;
            }

            Control.SetSelectAllOnFocus(true);
        }

        public static float DpToPixels(Context context, float valueInDp)
        {
            DisplayMetrics metrics = context.Resources.DisplayMetrics;
            return TypedValue.ApplyDimension(ComplexUnitType.Dip, valueInDp, metrics);
        }
    }
}
