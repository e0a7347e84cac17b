/*
 * Subclasses BarCanvasView and adds nothing; its constructor passes both values unchanged to the
 * base constructor.
 */
using SkiaSharp;

namespace Calnorex.Dorvenia.Markup.AverageBar
{
    public class LineCanvasView : BarCanvasView
    {
        public LineCanvasView(double caSecur, double avg) : base(caSecur, avg)
        {
            
        }

    }
}
