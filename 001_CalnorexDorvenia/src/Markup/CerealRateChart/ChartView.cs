/*
 * Renders bound quotation history as a filled line chart with a price bubble that follows a touch
 * position. Setting QuotationDetails copies a non-empty collection into _listValues, records its
 * count and vertical scale, and calls ReDrawAll. Setting XInsert stores the position and calls
 * ReDrawAll as well. ReDrawAll replaces the stack's only child with a new LineView, whose
 * PaintSurface handler builds the line and fill paths from _listValues. It then hands the line
 * path to GetPositionAndValue, which picks the point, price and quotation shown in the bubble.
 */
using Calnorex.Dorvenia.Markup;
using Calnorex.Dorvenia.Model.Entities;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Linq;
using Xamarin.Forms;
using Color = Xamarin.Forms.Color;

namespace Calnorex.Dorvenia.Markup.CerealRateChart
{
    /// <summary>
    /// Draws the price history of the bound quotations as a stroked line over a translucent filled
    /// area, with a bubble at the point nearest to XInsert. The series, point count, scale and
    /// touch position are held per ChartView instance.
    /// </summary>
    public class ChartView : ContentView
    {
        public static BindableProperty XInsertProperty = BindableProperty.Create("XInsert", typeof(float), typeof(ChartView), null, BindingMode.TwoWay, propertyChanged: XInsertPropertyChanged);
        /// <summary>
        /// Touch x in page units; GetPositionAndValue scales it by the canvas width over
        /// MainPage.Width.
        /// </summary>
        public float XInsert
        {
            get { return (float)GetValue(XInsertProperty); }
            set { SetValue(XInsertProperty, value); }
        }
        /// <summary>
        /// The new touch position is stored in the view's field before the redraw, because
        /// GetPositionAndValue reads the field and not the property.
        /// </summary>
        private static void XInsertPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var view = bindable as ChartView;
            if (view != null)
            {
                view._xInsert = (float)newValue;
                view.ReDrawAll();
            }
        }
        private List<QuotationDetailHistoryEntity> _listValues;
        private StackLayout _principalLayout;

        public static BindableProperty QuotationDetailsProperty = BindableProperty.Create("QuotationDetails", typeof(ObservableCollection<QuotationDetailHistoryEntity>), typeof(ChartView), null, BindingMode.TwoWay, propertyChanged: QuotationDetailsPropertyChanged);
        public ObservableCollection<QuotationDetailHistoryEntity> QuotationDetails
        {
            get { return (ObservableCollection<QuotationDetailHistoryEntity>)GetValue(QuotationDetailsProperty); }
            set { SetValue(QuotationDetailsProperty, value); }
        }
        private static void QuotationDetailsPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var view = bindable as ChartView;

            // A null or empty collection leaves the previous series in place and skips the
            // redraw, so the chart keeps showing the old data.
            if (view?.QuotationDetails?.Any() == true)
            {
                // _nbPoints spaces the x axis. _totalValue is the value that maps to the full
                // canvas height: the highest value plus 200, so the top point stays below the top
                // edge. A maximum of 300 gives a scale of 500.
                view._nbPoints = view.QuotationDetails.Count();
                view._listValues = view.QuotationDetails.ToList();
                view._totalValue = view.QuotationDetails.Max(x => x.Value) + 200;
                view.ReDrawAll();

            }
        }
        private int _nbPoints;
        private double _totalValue;
        /// <summary>
        /// Pixel inset before the first point; a touch at or left of it snaps to the start of the
        /// line.
        /// </summary>
        private const float _margin = 80;
        private float _xInsert;
        /// <summary>
        /// Recomputed on every paint; GetPositionAndValue uses width minus this as the right snap
        /// limit.
        /// </summary>
        private float _endMargin;


        public ChartView()
        {
            Build();
        }
        public void Build()
        {
            _principalLayout = new StackLayout { Orientation = StackOrientation.Horizontal, Spacing = 0, Padding = 0, Margin = 0 };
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
            }
        }
        /// <summary>
        /// The canvas is rebuilt rather than invalidated: the old LineView is removed and a new one
        /// is created from the current list.
        /// </summary>
        public void ReDrawAll()
        {
            _principalLayout.Children.Clear();

            // The series passed in is the same _listValues instance that GetPositionAndValue
            // indexes, and the color is read from PrimaryColor on each rebuild.
            AddLine(_listValues, (Color)Application.Current.Resources["PrimaryColor"]);

        }

        public void AddLine(List<QuotationDetailHistoryEntity> values, Xamarin.Forms.Color color)
        {
            var lineCanvasView = new LineView(values, color);
            lineCanvasView.PaintSurface += LineCanvasViewOnPaintSurface;
            lineCanvasView.VerticalOptions = LayoutOptions.FillAndExpand;
            _principalLayout.Children.Add(lineCanvasView);

        }
        private void LineCanvasViewOnPaintSurface(object sender, SKPaintSurfaceEventArgs e)
        {
            try
            {
                e?.Surface?.Canvas.Clear();
                var colorChart = (sender as LineView).Color;
                var fillColor = Xamarin.Forms.Color.FromRgba(colorChart.R, colorChart.G, colorChart.B, 50).ToSKColor();
                // kpis is used only for its count; the points themselves are read from _listValues
                // by index.
                var kpis = sender is LineView ? ((LineView)sender).Values.OrderBy(x => x.Date) : null;
                float xPos = 0, yPos = 0;

                var path = new SKPath();
                var path1 = new SKPath();

                var dashPath = new SKPath();
                var path2 = new SKPath();

                var linePaint = new SKPaint()
                {
                    Color = ((Color)colorChart).ToSKColor(),
                    IsStroke = true,
                    StrokeWidth = 10,
                    IsAntialias = true,
                    StrokeJoin = SKStrokeJoin.Round,

                };
                var fillPaint = new SKPaint()
                {
                    Color = fillColor,
                    StrokeWidth = 1,
                    IsAntialias = true,
                };
                // Width minus the x where kpis.Count() steps would end. With kpis holding
                // _nbPoints entries this reduces to _margin: at width 1080 with 10 points, (1080 -
                // 160) / 10 * 10 + 80 = 1000, so _endMargin is 80.
                _endMargin = e.Info.Width - ((e.Info.Width - 2 * _margin) / _nbPoints * kpis.Count() + _margin);

                // path is the stroked line, and path1 repeats its points with a start on the
                // bottom edge to form the filled area. Point 0 sits at _margin, and point i from 1
                // on sits at step * (i + 1) + _margin, where step = (width - 2 * _margin) /
                // _nbPoints. At width 1080 with 10 points that gives 264 for i = 1 and 1000 for i
                // = 9.
                for (int i = 0; i <= kpis.Count(); i++)
                {
                    if (i == 0)
                    {
                        // y is the height minus the value's share of _totalValue, moved 25 pixels
                        // down: height 500, scale 500 and value 250 give 275.
                        path.MoveTo(_margin, (float)(e.Info.Height - e.Info.Height * _listValues[0].Value / _totalValue) + 25);

                        path1.MoveTo(_margin, e.Info.Height);
                        path1.LineTo(_margin, (float)(e.Info.Height - e.Info.Height * _listValues[0].Value / _totalValue) + 25);
                    }
                    if (i > 0 && i < _listValues.Count())
                    {
                        var x = (e.Info.Width - 2 * _margin) / _nbPoints * (i + 1) + _margin;
                        var y = (float)(e.Info.Height - e.Info.Height * _listValues[i].Value / _totalValue) + 25;
                        {
                            path.LineTo(x, y);
                            path1.LineTo(x, y);
                        }
                    }




                }

                // Entry 0 holds the x, entry 1 the y, and entry 2 the price with its quotation. A
                // null price means the touch snapped to an end.
                var positionAndValue = GetPositionAndValue(path, e?.Info.Width ?? 0);

                xPos = positionAndValue[0].Item1.Value;
                yPos = positionAndValue[1].Item1.Value;

                var kpi = positionAndValue[2].Item2;
                var dateText = kpi?.Date.ToString("dd/MM/yy");
                var varText = $"({kpi?.FormattedVariation})";
                var Value = $"{positionAndValue[2].Item1:F2}€/T";
                var positionEpicentre = Value.Length;
                // The bubble half-width grows 12 pixels per character of the value text. A
                // 10-character value gives 120, so the box spans x - 120 to x + 110 and sits 50 to
                // 170 pixels above the point.
                var measurementWidth = positionEpicentre * 12;


                var cvsBounds2 = new SKRect
                {
                    Left = xPos - measurementWidth,
                    Top = yPos - 170,
                    Right = xPos + measurementWidth - 10,
                    Bottom = yPos - 50
                };
                // dashPath drops from the point to the bottom edge, and path2 joins the point up
                // to the bubble's lower edge.
                dashPath.MoveTo(new SKPoint(xPos, yPos));
                dashPath.LineTo(xPos, e?.Info.Height ?? 0);

                path2.MoveTo(new SKPoint(xPos, yPos));
                path2.LineTo(xPos, cvsBounds2.Bottom);

                var posXtext = cvsBounds2.Left + 12;
                var posYtext = cvsBounds2.Bottom - 12;

                // Closes the fill back down to the bottom edge at width minus _endMargin, so the
                // area under the line is bounded on both sides.
                path1.LineTo(e.Info.Width - _endMargin, e.Info.Height);

                e?.Surface?.Canvas.DrawPath(path, linePaint);
                e?.Surface?.Canvas.DrawPath(path1, fillPaint);
                // The bubble, guides and marker are drawn only when a price was found; the line
                // and fill are drawn either way.
                if (positionAndValue[2].Item1.HasValue)
                {

                    var ovalPaint = new SKPaint
                    {
                        Color = ((Color)colorChart).ToSKColor(),
                        IsStroke = true,
                        StrokeWidth = 5,
                        IsAntialias = true,
                        PathEffect = SKPathEffect.CreateDash(new float[] { 20, 30 }, 25)
                    };

                    var ovalPaint2 = new SKPaint
                    {
                        Style = SKPaintStyle.Fill,
                        IsAntialias = true,
                        Color = SKColors.White,
                        StrokeWidth = 10,
                    };

                    var rextanglePaint = new SKPaint
                    {
                        Color = ((Color)colorChart).ToSKColor(),
                        IsStroke = true,
                        StrokeWidth = 5,
                        IsAntialias = true,
                    };

                    var rextanglePaint2 = new SKPaint
                    {
                        Color = SKColors.White,
                        IsAntialias = true,
                    };

                    var dateRectPaint = new SKPaint
                    {
                        Color = ((Color)colorChart).ToSKColor(),
                        IsAntialias = true,
                        StrokeWidth = 5,
                        TextSize = 30
                    };
                    var kPiRectPaint = new SKPaint
                    {
                        Color = ((Color)colorChart).ToSKColor(),
                        IsAntialias = true,
                        StrokeWidth = 5,
                        TextSize = 40
                    };




                    // Order matters: the white fill goes first and the outline over it, then the
                    // texts on top. The marker is a 25-pixel stroked ring covered by a 20-pixel
                    // white disc.
                    e?.Surface?.Canvas.DrawRoundRect(new SKRoundRect(cvsBounds2, 20), rextanglePaint2);
                    e?.Surface?.Canvas.DrawRoundRect(new SKRoundRect(cvsBounds2, 20), rextanglePaint);
                    e?.Surface?.Canvas.DrawText(dateText, posXtext + Value.Length * 3, posYtext - 70, dateRectPaint);
                    e?.Surface?.Canvas.DrawText(Value, posXtext, posYtext - 30, kPiRectPaint);
                    e?.Surface?.Canvas.DrawText(varText, posXtext + Value.Length * 5, posYtext, dateRectPaint);
                    e?.Surface?.Canvas.DrawPath(dashPath, ovalPaint);

                    e?.Surface?.Canvas.DrawPath(path2, rextanglePaint);

                    e?.Surface?.Canvas.DrawCircle(
                    xPos,
                    yPos,
                    25,
                    linePaint);

                    e?.Surface?.Canvas.DrawCircle(
                    xPos,
                    yPos,
                    20,
                    ovalPaint2);

                }

            }
            catch (Exception ex)
            {
                // Any exception during painting is logged, and the rest of the frame is skipped.
                Console.WriteLine(ex);
            }

        }

        List<Tuple<float?, QuotationDetailHistoryEntity>> GetPositionAndValue(SKPath path, float totalWidth)
        {
            QuotationDetailHistoryEntity kpi = null;
            var result = new List<Tuple<float?, QuotationDetailHistoryEntity>>();
            // Scales the page-unit touch to canvas pixels: 180 on a 360-wide page with a
            // 1080-pixel canvas gives 540.
            var x = _xInsert / (float)Application.Current.MainPage.Width * totalWidth;
            float differenceS1 = 0;
            float differenceS2 = 0;
            var priceS1 = 0f;
            var priceS2 = 0f;
            float posY1 = 0;
            float posY2 = 0;
            float posX1 = 0;
            float posX2 = 0;
            float posY = 0;
            float posX = 0;
            float? price = 0;
            // Checks each consecutive pair of path points. When x lies strictly between them, the
            // nearer point wins and a tie goes to the right one. Price and quotation are taken
            // from _listValues at the same index, so path points and list entries must line up one
            // to one.
            for (int i = 0; i + 1 < path.Points.Count(); i++)
            {
                posX1 = path.Points[i].X;
                posX2 = path.Points[i + 1].X;
                if (x > posX1 && x < posX2)
                {

                    differenceS1 = x - posX1;
                    differenceS2 = Math.Abs(x - posX2);
                    posY1 = path.Points[i].Y;
                    posY2 = path.Points[i + 1].Y;
                    priceS1 = (float)_listValues[i].Value;
                    priceS2 = (float)_listValues[i + 1].Value;
                    if (differenceS1 < differenceS2)
                    {
                        posY = posY1;
                        posX = posX1;
                        price = priceS1;
                        kpi = _listValues[i];
                    }
                    else if (differenceS2 < differenceS1)
                    {
                        posY = posY2;
                        posX = posX2;
                        price = priceS2;
                        kpi = _listValues[i + 1];
                    }
                    else if (differenceS1 == differenceS2)
                    {
                        posY = posY2;
                        posX = posX2;
                        price = priceS2;
                        kpi = _listValues[i + 1];

                    }



                }

            }

            var marketClosed = _listValues.FirstOrDefault(v => v.IsMarketClosed);
            if (x == 0 && Y == 0 && marketClosed != null)
            {
                var closedIndex = _listValues.IndexOf(marketClosed);

                price = (float)marketClosed.Value;
                posX = path[closedIndex].X;
                posY = path[closedIndex].Y;
            }

            // These end checks run after the scan and override it. x at or beyond width minus
            // _endMargin snaps to the last path point, and x at or before _margin snaps to the
            // first. Both set the price to null, so no bubble is drawn.
            if (x >= totalWidth - _endMargin)
            {
                posX = path.LastPoint.X;
                posY = path.LastPoint.Y;
                price = null;
            }

            if (x <= _margin)
            {
                posX = path.Points.First().X;
                posY = path.Points.First().Y;
                price = null;
            }


            result.Add(new Tuple<float?, QuotationDetailHistoryEntity>(posX, default));
            result.Add(new Tuple<float?, QuotationDetailHistoryEntity>(posY, default));
            result.Add(new Tuple<float?, QuotationDetailHistoryEntity>(price, kpi));


            return result;
        }
    }



    /// <summary>
    /// Carries the series and color it was built with, so the paint handler can read them back from
    /// the sender.
    /// </summary>
    public class LineView : SKCanvasView
    {
        public List<QuotationDetailHistoryEntity> Values { get; }
        public System.Drawing.Color Color { get; }

        public LineView(List<QuotationDetailHistoryEntity> values, System.Drawing.Color color)
        {
            Values = values;
            Color = color;
        }
    }
}
