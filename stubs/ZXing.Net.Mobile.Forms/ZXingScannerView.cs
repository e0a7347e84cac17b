// Stand-in for ZXing.Net.Mobile.Forms' ZXingScannerView (not served here): the bindable properties the
// app sets, and a simulated camera: pictures shown to it are decoded with ZXing.Net and, while the view
// is scanning and analyzing, reported through OnScanResult, Result and ScanResultCommand.
using System;
using System.Collections.Generic;
using System.Windows.Input;
using SkiaSharp;
using Xamarin.Forms;

namespace ZXing.Net.Mobile.Forms
{
    /// <summary>Receives a decoded code.</summary>
    public delegate void ScanResultDelegate(Result result);

    /// <summary>A live camera preview that reads barcodes.</summary>
    public class ZXingScannerView : View
    {
        /// <summary>Whether the camera runs.</summary>
        public static readonly BindableProperty IsScanningProperty =
            BindableProperty.Create(nameof(IsScanning), typeof(bool), typeof(ZXingScannerView), false, BindingMode.TwoWay);

        /// <summary>Whether frames are decoded.</summary>
        public static readonly BindableProperty IsAnalyzingProperty =
            BindableProperty.Create(nameof(IsAnalyzing), typeof(bool), typeof(ZXingScannerView), true, BindingMode.TwoWay);

        /// <summary>The last code read.</summary>
        public static readonly BindableProperty ResultProperty =
            BindableProperty.Create(nameof(Result), typeof(Result), typeof(ZXingScannerView), null, BindingMode.OneWayToSource);

        /// <summary>Run with the Result for each code read.</summary>
        public static readonly BindableProperty ScanResultCommandProperty =
            BindableProperty.Create(nameof(ScanResultCommand), typeof(ICommand), typeof(ZXingScannerView));

        private static readonly List<WeakReference<ZXingScannerView>> _views = new List<WeakReference<ZXingScannerView>>();

        /// <summary>Creates the view and plugs it into the simulated camera.</summary>
        public ZXingScannerView()
        {
            lock (_views)
            {
                _views.RemoveAll(x => !x.TryGetTarget(out _));
                _views.Add(new WeakReference<ZXingScannerView>(this));
            }
        }

        /// <summary>Raised with each code read while scanning and analyzing.</summary>
        public event ScanResultDelegate OnScanResult;

        public bool IsScanning
        {
            get => (bool)GetValue(IsScanningProperty);
            set => SetValue(IsScanningProperty, value);
        }

        public bool IsAnalyzing
        {
            get => (bool)GetValue(IsAnalyzingProperty);
            set => SetValue(IsAnalyzingProperty, value);
        }

        public Result Result
        {
            get => (Result)GetValue(ResultProperty);
            set => SetValue(ResultProperty, value);
        }

        public ICommand ScanResultCommand
        {
            get => (ICommand)GetValue(ScanResultCommandProperty);
            set => SetValue(ScanResultCommandProperty, value);
        }

        /// <summary>Formats looked for (default: every format ZXing.Net reads).</summary>
        public IList<BarcodeFormat> PossibleFormats { get; set; }

        /// <summary>
        /// Test hook: puts an encoded picture (PNG, JPEG…) in front of the camera. Returns the code read,
        /// or null when none was found or the view is not scanning/analyzing (then nothing is raised).
        /// </summary>
        public Result ProcessImage(byte[] encodedImage)
        {
            if (!IsScanning || !IsAnalyzing)
            {
                return null;
            }
            var result = Decode(encodedImage, PossibleFormats);
            if (result != null)
            {
                Result = result;
                OnScanResult?.Invoke(result);
                var command = ScanResultCommand;
                if (command != null && command.CanExecute(result))
                {
                    command.Execute(result);
                }
            }
            return result;
        }

        /// <summary>Decodes the first barcode of an encoded picture with ZXing.Net; null when there is none.</summary>
        public static Result Decode(byte[] encodedImage, IList<BarcodeFormat> formats = null)
        {
            if (encodedImage == null)
            {
                throw new ArgumentNullException(nameof(encodedImage));
            }
            using (var decoded = SKBitmap.Decode(encodedImage) ?? throw new ArgumentException("Not a picture SkiaSharp can read.", nameof(encodedImage)))
            using (var rgba = new SKBitmap(new SKImageInfo(decoded.Width, decoded.Height, SKColorType.Rgba8888, SKAlphaType.Premul)))
            {
                using (var canvas = new SKCanvas(rgba))
                {
                    canvas.Clear(SKColors.White);
                    canvas.DrawBitmap(decoded, 0, 0);
                }
                var pixels = new byte[rgba.Width * rgba.Height * 4];
                for (var row = 0; row < rgba.Height; row++)
                {
                    rgba.GetPixelSpan().Slice(row * rgba.RowBytes, rgba.Width * 4).CopyTo(pixels.AsSpan(row * rgba.Width * 4));
                }
                var source = new RGBLuminanceSource(pixels, rgba.Width, rgba.Height, RGBLuminanceSource.BitmapFormat.RGBA32);
                // A camera frame first; then, since ZXing's finder search misses some clean codes, the
                // picture read as a lone code on a plain background (a screenshot or a printed label).
                return NewReader(formats, false).Decode(source) ?? NewReader(formats, true).Decode(source);
            }
        }

        private static BarcodeReaderGeneric NewReader(IList<BarcodeFormat> formats, bool pureBarcode)
        {
            var reader = new BarcodeReaderGeneric();
            reader.Options.TryHarder = true;
            reader.Options.PureBarcode = pureBarcode;
            if (formats != null)
            {
                reader.Options.PossibleFormats = formats;
            }
            return reader;
        }

        internal static List<ZXingScannerView> LiveViews()
        {
            var views = new List<ZXingScannerView>();
            lock (_views)
            {
                foreach (var reference in _views)
                {
                    if (reference.TryGetTarget(out var view))
                    {
                        views.Add(view);
                    }
                }
            }
            return views;
        }
    }

    /// <summary>Test hook: the device camera, shared by every scanner view.</summary>
    public static class SimulatedCamera
    {
        /// <summary>Shows a picture to every scanner view that is scanning; returns the code read, or null.</summary>
        public static Result Show(byte[] encodedImage)
        {
            Result first = null;
            foreach (var view in ZXingScannerView.LiveViews())
            {
                first = view.ProcessImage(encodedImage) ?? first;
            }
            return first;
        }
    }
}
