/*
 * Draws a half-circle gauge for a bound DeliverySummaryEntityWrapper. The CaSecur percentage is a
 * colored arc from the left end, the rest of the half circle is a fill color, and three centered
 * text lines sit below. Setting Cereal calls ReDrawAll, which clears the vertical stack and adds
 * one canvas built from CaSecur and PotentialAverage. That canvas's PaintSurface handler draws the
 * arcs and text. Colors are application resources chosen from the wrapper's Color string, and
 * layout sizes the canvas from the view's width.
 */
using SkiaSharp;
using SkiaSharp.Views.Forms;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using static SkiaSharp.Views.Forms.Extensions;
using Color = Xamarin.Forms.Color;
using Calnorex.Dorvenia.Model.EntityWrappers;

namespace Calnorex.Dorvenia.Markup.AverageBar
{
    public class BarCanvasView : SKCanvasView
    {
        public double CaSecur { get; }
        public double PotentialAverage { get; set; }


        public BarCanvasView(double caSecur, double avg)
        {
            CaSecur = caSecur;
            PotentialAverage = avg;

        }

    }

    public class BarView : ContentView
    {
        public static readonly BindableProperty CerealProperty = BindableProperty.Create("Cereal", typeof(DeliverySummaryEntityWrapper), typeof(BarView), null, BindingMode.OneWay, propertyChanged: CerealPropertyChanged);
        private static double _totalWeight;
        private StackLayout _principalLayout;

        public BarView()
        {
            Build();
        }
        public DeliverySummaryEntityWrapper Cereal
        {
            get { return (DeliverySummaryEntityWrapper)GetValue(CerealProperty); }
            set { SetValue(CerealProperty, value); }
        }
        private static void CerealPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {

            var view = bindable as BarView;
            // Only a non-null wrapper on a BarView triggers a rebuild; setting null leaves the
            // last drawing in place.
            if (view?.Cereal != null)
            {
                _totalWeight = view.Cereal.Delivered + view.Cereal.ToDeliver + view.Cereal.ToSell + view.Cereal.Deposit;
                view.ReDrawAll();
            }
        }

        public void Build()
        {

            // The stack must exist before ReDrawAll or SetSize use it, which is why the
            // constructor calls Build.
            _principalLayout = new StackLayout { Orientation = StackOrientation.Vertical, Spacing = 0 };
            Content = _principalLayout;
        }

        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            SetSize(width, height);
            base.LayoutChildren(x, y, width, height);
        }

        public void SetSize(double width, double height)
        {
            foreach (var child in _principalLayout.Children)
            {
                child.WidthRequest = width;
                // Half the width, because the arc bounds run down to twice the canvas height so
                // only the upper half of the ellipse shows; width 400 gives height 200.
                child.HeightRequest = width / 2;
            }
        }
        public void ReDrawAll()
        {
            // Clearing first keeps a single canvas. ReDrawAll reads Cereal directly, so it needs a
            // non-null wrapper, which the property-changed handler checks.
            _principalLayout.Children.Clear();

            AddLines(Cereal.CaSecur, Cereal.PotentialAverage);

        }

        public void AddLines(double ca, double avg)
        {
            var lineCanvasView = new LineCanvasView(ca, avg);
            lineCanvasView.PaintSurface += LineCanvasViewOnPaintSurface;
            lineCanvasView.VerticalOptions = LayoutOptions.CenterAndExpand;
            _principalLayout.Children.Add(lineCanvasView);

        }

        private void LineCanvasViewOnPaintSurface(object sender, SKPaintSurfaceEventArgs e)
        {
            try
            {
                // The percentage comes from the canvas that raised the event and maps onto 180
                // degrees: 0 gives no colored arc, 50 gives 90 degrees and 100 the full half.
                double ca = (sender as LineCanvasView).CaSecur;
                double angle = 180 * ca / 100;
                double avg = (sender as LineCanvasView).PotentialAverage;
                Color caColor = GetCaColor();
                Color fillColor = GetFillColor();

                var linePaint = new SKPaint()
                {
                    Color = caColor.ToSKColor(),
                    StrokeWidth = 15,
                    IsStroke = true,
                    IsAntialias = true,
                };

                var fillPaint = new SKPaint()
                {
                    Color = fillColor.ToSKColor(),
                    StrokeWidth = 15,
                    IsStroke = true,
                    IsAntialias = true,

                };

                // No offset and a blur of 20 both ways; DrawShadowOnly renders just the gray
                // shadow, not the shape itself.
                var drowWhiteSadowImage = SKImageFilter.CreateDropShadow(
                   0,
                   0,
                   20,
                   20,
                SKColors.Gray,
                    SKDropShadowImageFilterShadowMode.DrawShadowOnly);


                // This paint is not a stroke, so the arc drawn with it is filled as a
                // half-ellipse, and only its blurred shadow appears.
                var whiteFillPaint = new SKPaint()
                {
                    Color = new SKColor(255, 255, 255, 40),
                    BlendMode =  SKBlendMode.SrcOut,
                    ImageFilter = drowWhiteSadowImage
                };

                // Inset 100 pixels left, top and right, with the bottom at twice the height, so
                // the ellipse centre lies on the bottom edge.
                SKRect white_cvsBounds = new SKRect(100, 100, e.Info.Width-100, e.Info.Height*2);
                e?.Surface?.Canvas.DrawArc(white_cvsBounds, 180, 180, false, whiteFillPaint);

                SKRect cvsBounds = new SKRect(25, 25, e.Info.Width - 25, e.Info.Height * 2);
                // Skia angles run clockwise from 3 o'clock, so a start of 180 sweeps over the top.
                // The fill takes what the colored arc leaves: ca 25 gives 45 colored degrees, then
                // a fill from 225 sweeping 135.
                e?.Surface?.Canvas.DrawArc(cvsBounds, 180, (float)angle, false, linePaint);
                e?.Surface?.Canvas.DrawArc(cvsBounds, 180 + (float)angle, 180 - (float)angle, false, fillPaint);

                var blackText = new SKPaint()
                {
                    Color = SKColors.Black,
                    TextSize = 44,
                    TextAlign = SKTextAlign.Center,
                };

                var textPaint = new SKPaint()
                {
                    Color = caColor.ToSKColor(),
                    TextSize = 64,
                    TextAlign = SKTextAlign.Center,
                };

                var blackText2 = new SKPaint()
                {
                    Color = SKColors.Black,
                    TextSize = 50,
                    TextAlign = SKTextAlign.Center,
                };
                // Centered at 1/2, 2/3 and 4/5 of the height, e.g. 200, 267 and 320 on a 400-pixel
                // canvas. The text comes from the current Cereal, not the canvas.
                e?.Surface?.Canvas.DrawText(Cereal.PotentialAverageLabel, e.Info.Width / 2, e.Info.Height / 2f, blackText);
                e?.Surface?.Canvas.DrawText(Cereal.PotentialAverageValue, e.Info.Width / 2, e.Info.Height / 1.5f, textPaint);
                e?.Surface?.Canvas.DrawText($"{Cereal.CaSecureLabel} {Cereal.CaSecurValue}", e.Info.Width / 2, e.Info.Height / 1.25f, blackText2);
            }
            catch (Exception ex)
            {
                // Any exception while painting is written to the console, and the rest of that
                // frame is skipped.
                Console.WriteLine(ex);
            }

        }

        /// <summary>
        /// Compares Cereal.Color case-insensitively through ToUpper. ROUGE or RED gives red and
        /// VERT or GREEN gives green. A null wrapper, a null color or any other text gives yellow.
        /// </summary>
        private Color GetCaColor()
        {
            if (Cereal == null || Cereal.Color == null)
            {
                return (Color)Application.Current.Resources["AverageBarYellowColor"];
            }
            else if (Cereal.Color.ToUpper() == "ROUGE" || Cereal.Color.ToUpper() == "RED")
            {
                return (Color)Application.Current.Resources["AverageBarRedColor"];
            }
            else if (Cereal.Color.ToUpper() == "VERT" || Cereal.Color.ToUpper() == "GREEN")
            {
                return (Color)Application.Current.Resources["AverageBarGreenColor"];
            }
            else
            {

                return (Color)Application.Current.Resources["AverageBarYellowColor"];
            }
        }

        /// <summary>
        /// Same choice as GetCaColor, but returns the matching AverageBarFilling resource for the
        /// part of the arc past the percentage.
        /// </summary>
        private Color GetFillColor()
        {
            if (Cereal == null || Cereal.Color == null)
            {
                return (Color)Application.Current.Resources["AverageBarFillingYellowColor"];
            }
            else if (Cereal.Color.ToUpper() == "ROUGE" || Cereal.Color.ToUpper() == "RED")
            {
                return (Color)Application.Current.Resources["AverageBarFillingRedColor"];
            }
            else if (Cereal.Color.ToUpper() == "VERT" || Cereal.Color.ToUpper() == "GREEN")
            {
                return (Color)Application.Current.Resources["AverageBarFillingGreenColor"];
            }
            else
            {

                return (Color)Application.Current.Resources["AverageBarFillingYellowColor"];
            }
        }
    }
}
