/*
 * Exported for every CollectionView, so each one in the app ignores touch input for its own
 * scrolling.
 */
using Android.Content;
using Android.Views;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(CollectionView), typeof(Calnorex.Dorvenia.Droid.CustomRenderers.NonScrollableCollectionRenderer))]

namespace Calnorex.Dorvenia.Droid.CustomRenderers
{
    public class NonScrollableCollectionRenderer : CollectionViewRenderer
    {
        public NonScrollableCollectionRenderer(Context context) : base(context)
        {
        }

        /// <summary>
        /// Both handlers return false, so the view never intercepts or consumes a gesture. Child
        /// items still receive touches, and unhandled drags pass up to the parent, such as an
        /// enclosing scroll view.
        /// </summary>
        public override bool OnInterceptTouchEvent(MotionEvent ev)
        {
            return false;
        }

        public override bool OnTouchEvent(MotionEvent ev)
        {
            return false;
        }


    }
}
