/*
 * Exports a renderer for every Xamarin.Forms Editor that whitens the native background the same
 * way the date picker renderer does and forces multi-line, all-capitals text input.
 */
using Android.Content;
using Android.Graphics;
using Calnorex.Dorvenia.Droid.CustomRenderers;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

using Color = Android.Graphics.Color;

[assembly: ExportRenderer(typeof(Editor), typeof(CustomEditorRenderer))]
namespace Calnorex.Dorvenia.Droid.CustomRenderers
{
    public class CustomEditorRenderer : EditorRenderer
    {
        public CustomEditorRenderer(Context context) : base(context)
        {

        }

        protected override void OnElementChanged(ElementChangedEventArgs<Editor> e)
        {
            base.OnElementChanged(e);

            if (Control == null || e.NewElement == null)
                return;

            if ((int)global::Android.OS.Build.VERSION.SdkInt >= 21)
                Control.BackgroundTintList = Android.Content.Res.ColorStateList.ValueOf(Color.White);
            else
                Control.Background.SetColorFilter(new BlendModeColorFilter(Color.White, BlendMode.SrcIn));

            // This is set after the base call, so it replaces whatever input type the Editor's
            // Keyboard produced. The soft keyboard is asked to capitalise every character, and
            // Enter inserts new lines.
            Control.InputType = Android.Text.InputTypes.ClassText | Android.Text.InputTypes.TextFlagCapCharacters | Android.Text.InputTypes.TextFlagMultiLine;
        }
    }
}
