/*
 * Subclasses BarCanvasView with no added members; its constructor forwards both values unchanged
 * to the base constructor.
 */
using SkiaSharp;
using Xamarin.Forms;

namespace Calnorex.Dorvenia.Markup.AverageBar
{
    public class TextCanvasView : BarCanvasView
    {
        public TextCanvasView(double caSecur, double avg) : base(caSecur, avg)
        {
            
        }


    }
}
