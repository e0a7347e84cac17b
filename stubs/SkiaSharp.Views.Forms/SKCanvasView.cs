// Stand-in for SkiaSharp.Views.Forms' SKCanvasView (not served here): headless, each paint runs the
// PaintSurface handlers on a real SkiaSharp raster surface of the view's size and keeps the picture.
using System;
using SkiaSharp;
using Xamarin.Forms;

namespace SkiaSharp.Views.Forms
{
    /// <summary>What a paint handler draws on.</summary>
    public class SKPaintSurfaceEventArgs : EventArgs
    {
        /// <summary>Wraps a surface and its description.</summary>
        public SKPaintSurfaceEventArgs(SKSurface surface, SKImageInfo info)
        {
            Surface = surface;
            Info = info;
        }

        /// <summary>The surface to draw on (its Canvas).</summary>
        public SKSurface Surface { get; }

        /// <summary>Size and pixel format of the surface.</summary>
        public SKImageInfo Info { get; }
    }

    /// <summary>
    /// A view drawn by code. It paints on InvalidateSurface and whenever layout gives it a new size; the
    /// surface is Width x Height (else WidthRequest/HeightRequest, else DefaultWidth/DefaultHeight) times
    /// <see cref="DisplayScale"/>, in pixels.
    /// </summary>
    public class SKCanvasView : View
    {
        private readonly object _gate = new object();
        private SKImage _lastSnapshot;

        /// <summary>Pixels per device-independent unit for every canvas (default 1).</summary>
        public static double DisplayScale { get; set; } = 1.0;

        /// <summary>Size used when neither layout nor a request gives one.</summary>
        public static int DefaultWidth { get; set; } = 360;

        /// <summary>Size used when neither layout nor a request gives one.</summary>
        public static int DefaultHeight { get; set; } = 200;

        /// <summary>Raised to draw the view.</summary>
        public event EventHandler<SKPaintSurfaceEventArgs> PaintSurface;

        /// <summary>Size in pixels of the last painted surface.</summary>
        public SKSize CanvasSize { get; private set; }

        /// <summary>Test hook: the picture of the last paint (null before any).</summary>
        public SKImage LastSnapshot
        {
            get
            {
                lock (_gate)
                {
                    return _lastSnapshot;
                }
            }
        }

        /// <summary>Test hook: the last picture as PNG bytes (null before any paint).</summary>
        public byte[] SnapshotPng()
        {
            lock (_gate)
            {
                using (var data = _lastSnapshot?.Encode(SKEncodedImageFormat.Png, 100))
                {
                    return data?.ToArray();
                }
            }
        }

        /// <summary>Redraws the view now: a fresh transparent surface is handed to PaintSurface.</summary>
        public void InvalidateSurface()
        {
            var info = new SKImageInfo(PixelSize(Width, WidthRequest, DefaultWidth), PixelSize(Height, HeightRequest, DefaultHeight), SKColorType.Rgba8888, SKAlphaType.Premul);
            using (var surface = SKSurface.Create(info))
            {
                if (surface == null)
                {
                    throw new InvalidOperationException($"SkiaSharp could not create a {info.Width}x{info.Height} surface.");
                }
                surface.Canvas.Clear(SKColors.Transparent);
                CanvasSize = new SKSize(info.Width, info.Height);
                OnPaintSurface(new SKPaintSurfaceEventArgs(surface, info));
                surface.Canvas.Flush();
                var snapshot = surface.Snapshot();
                lock (_gate)
                {
                    _lastSnapshot?.Dispose();
                    _lastSnapshot = snapshot;
                }
            }
        }

        /// <summary>Raises PaintSurface.</summary>
        protected virtual void OnPaintSurface(SKPaintSurfaceEventArgs e)
        {
            PaintSurface?.Invoke(this, e);
        }

        /// <summary>Paints again when layout gives the view a real size.</summary>
        /// <summary>
        /// Asks for all the room it is offered, as a native canvas view measures by default; with
        /// no bound it asks for the default size.
        /// </summary>
        protected override SizeRequest OnMeasure(double widthConstraint, double heightConstraint)
        {
            return new SizeRequest(new Size(
                double.IsInfinity(widthConstraint) ? DefaultWidth : widthConstraint,
                double.IsInfinity(heightConstraint) ? DefaultHeight : heightConstraint));
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            if (width > 0 && height > 0)
            {
                InvalidateSurface();
            }
        }

        private static int PixelSize(double actual, double requested, int fallback)
        {
            var units = actual > 0 ? actual : requested > 0 ? requested : fallback;
            return Math.Max(1, (int)Math.Ceiling(units * DisplayScale));
        }
    }

    /// <summary>Conversions between Xamarin.Forms and SkiaSharp types.</summary>
    public static class Extensions
    {
        /// <summary>The SkiaSharp colour of a Forms colour (Color.Default gives transparent black).</summary>
        public static SKColor ToSKColor(this Color color)
        {
            return new SKColor(ToByte(color.R), ToByte(color.G), ToByte(color.B), ToByte(color.A));
        }

        private static byte ToByte(double component)
        {
            return (byte)Math.Round(Math.Clamp(component, 0.0, 1.0) * 255.0);
        }
    }
}
