// Stand-in for the platform services that Forms.Init installs on Android (Device.PlatformServices): main-thread
// dispatch, timers, animation ticker, named font sizes, text measuring, hashes, streams and app storage.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Calnorex.Stubs.FormsPlatform
{
    /// <summary>Headless <see cref="IPlatformServices"/>: everything that needs the UI thread goes through <see cref="HeadlessMainThread"/>.</summary>
    public sealed class HeadlessPlatformServices : IPlatformServices
    {
        private static readonly HttpClient _http = new HttpClient();
        private readonly HeadlessMainThread _mainThread;
        private readonly HashSet<Timer> _timers = new HashSet<Timer>();
        private readonly HeadlessStorage _storage;

        /// <summary>Creates the services over the given main-thread queue.</summary>
        public HeadlessPlatformServices(HeadlessMainThread mainThread)
        {
            _mainThread = mainThread;
            _storage = new HeadlessStorage(Path.Combine(Path.GetTempPath(), "forms-headless-" + Environment.ProcessId));
        }

        /// <summary>Raised when the app asks to open a URI (Device.OpenUri / Launcher).</summary>
        public event EventHandler<Uri> UriOpened;

        /// <summary>Raised when the app asks to quit.</summary>
        public event EventHandler QuitRequested;

        /// <inheritdoc />
        public bool IsInvokeRequired => !_mainThread.IsMainThread;

        /// <inheritdoc />
        public OSAppTheme RequestedTheme { get; set; } = OSAppTheme.Light;

        /// <inheritdoc />
        public string RuntimePlatform { get; set; } = Device.Android;

        /// <inheritdoc />
        public void BeginInvokeOnMainThread(Action action)
        {
            _mainThread.Enqueue(action);
        }

        /// <inheritdoc />
        public Ticker CreateTicker()
        {
            return new HeadlessTicker(_mainThread);
        }

        /// <inheritdoc />
        public Assembly[] GetAssemblies()
        {
            return AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic).ToArray();
        }

        /// <inheritdoc />
        public string GetHash(string input)
        {
            return Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(input ?? string.Empty))).ToLowerInvariant();
        }

        /// <inheritdoc />
        public string GetMD5Hash(string input)
        {
            return Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(input ?? string.Empty))).ToLowerInvariant();
        }

        /// <summary>Android-like sizes in device-independent units.</summary>
        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
        {
            switch (size)
            {
                case NamedSize.Micro: return 10;
                case NamedSize.Small: return 14;
                case NamedSize.Medium: return 17;
                case NamedSize.Large: return 22;
                case NamedSize.Body: return 16;
                case NamedSize.Header: return 96;
                case NamedSize.Title: return 24;
                case NamedSize.Subtitle: return 16;
                case NamedSize.Caption: return 12;
                default: return 14;
            }
        }

        /// <inheritdoc />
        public Color GetNamedColor(string name)
        {
            return Color.Default;
        }

        /// <summary>Reads http(s) URIs with HttpClient and file URIs from disk.</summary>
        public async Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken)
        {
            if (uri.IsFile)
            {
                return File.OpenRead(uri.LocalPath);
            }

            var response = await _http.GetAsync(uri, cancellationToken).ConfigureAwait(false);
            response.EnsureSuccessStatusCode();
            return await response.Content.ReadAsStreamAsync(cancellationToken).ConfigureAwait(false);
        }

        /// <inheritdoc />
        public IIsolatedStorageFile GetUserStoreForApplication()
        {
            return _storage;
        }

        /// <inheritdoc />
        public void OpenUriAction(Uri uri)
        {
            UriOpened?.Invoke(this, uri);
        }

        /// <summary>Runs <paramref name="callback"/> on the main thread every <paramref name="interval"/> until it returns false.</summary>
        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Timer timer = null;
            timer = new Timer(_ => _mainThread.Enqueue(() =>
            {
                bool again;
                try
                {
                    again = callback();
                }
                catch
                {
                    Stop(timer);
                    throw;
                }

                if (again)
                {
                    timer.Change(interval, Timeout.InfiniteTimeSpan);
                }
                else
                {
                    Stop(timer);
                }
            }));
            lock (_timers)
            {
                _timers.Add(timer);
            }

            timer.Change(interval, Timeout.InfiniteTimeSpan);
        }

        /// <inheritdoc />
        public void QuitApplication()
        {
            QuitRequested?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Measures text-bearing views from their text and font size (about 0.55 em per character, 1.2 em per
        /// line, wrapped to the width constraint); other views ask for a 40x40 touch target.
        /// </summary>
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint)
        {
            switch (view)
            {
                case Label label:
                    var text = label.FormattedText?.ToString() ?? label.Text;
                    return MeasureText(text, label.FontSize, widthConstraint, 0, 0);
                case Button button:
                    return MeasureText(button.Text, button.FontSize, widthConstraint, 32, 24);
                case Editor editor:
                    return MeasureText(editor.Text ?? editor.Placeholder, editor.FontSize, widthConstraint, 8, 24);
                case Entry entry:
                    return MeasureText(entry.Text ?? entry.Placeholder, entry.FontSize, widthConstraint, 8, 24);
                case SearchBar search:
                    return MeasureText(search.Text ?? search.Placeholder, search.FontSize, widthConstraint, 48, 24);
                default:
                    return new SizeRequest(new Size(40, 40));
            }
        }

        private static SizeRequest MeasureText(string text, double fontSize, double widthConstraint, double padX, double padY)
        {
            var size = fontSize > 0 ? fontSize : 14;
            var lines = (text ?? string.Empty).Split('\n');
            var charWidth = size * 0.55;
            var maxWidth = double.IsInfinity(widthConstraint) || widthConstraint <= padX ? double.PositiveInfinity : widthConstraint - padX;
            double width = 0;
            var lineCount = 0;
            foreach (var line in lines)
            {
                var lineWidth = line.Length * charWidth;
                var wrapped = double.IsInfinity(maxWidth) ? 1 : Math.Max(1, (int)Math.Ceiling(lineWidth / maxWidth));
                width = Math.Max(width, Math.Min(lineWidth, maxWidth));
                lineCount += wrapped;
            }

            var request = new Size(Math.Ceiling(width + padX), Math.Ceiling(lineCount * size * 1.2 + padY));
            return new SizeRequest(request, new Size(Math.Min(request.Width, charWidth + padX), request.Height));
        }

        private void Stop(Timer timer)
        {
            lock (_timers)
            {
                _timers.Remove(timer);
            }

            timer.Dispose();
        }

        /// <summary>Animation ticker: while enabled, sends a frame signal through the main-thread queue about every 16 ms.</summary>
        private sealed class HeadlessTicker : Ticker
        {
            private readonly HeadlessMainThread _mainThread;
            private readonly System.Diagnostics.Stopwatch _clock = System.Diagnostics.Stopwatch.StartNew();
            private Timer _timer;
            private int _framePending;

            public HeadlessTicker(HeadlessMainThread mainThread)
            {
                _mainThread = mainThread;
            }

            protected override void EnableTimer()
            {
                _timer ??= new Timer(_ =>
                {
                    if (Interlocked.Exchange(ref _framePending, 1) == 0)
                    {
                        _mainThread.Enqueue(() =>
                        {
                            Interlocked.Exchange(ref _framePending, 0);
                            SendSignals((int)_clock.ElapsedMilliseconds);
                        });
                    }
                }, null, 16, 16);
            }

            protected override void DisableTimer()
            {
                _timer?.Dispose();
                _timer = null;
            }
        }

        /// <summary>App storage (image cache and the like) in a per-process temp folder.</summary>
        private sealed class HeadlessStorage : IIsolatedStorageFile
        {
            private readonly string _root;

            public HeadlessStorage(string root)
            {
                _root = root;
                Directory.CreateDirectory(root);
            }

            public Task CreateDirectoryAsync(string path)
            {
                Directory.CreateDirectory(Full(path));
                return Task.CompletedTask;
            }

            public Task<bool> GetDirectoryExistsAsync(string path)
            {
                return Task.FromResult(Directory.Exists(Full(path)));
            }

            public Task<bool> GetFileExistsAsync(string path)
            {
                return Task.FromResult(File.Exists(Full(path)));
            }

            public Task<DateTimeOffset> GetLastWriteTimeAsync(string path)
            {
                return Task.FromResult(new DateTimeOffset(File.GetLastWriteTimeUtc(Full(path))));
            }

            public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access)
            {
                return Task.FromResult<Stream>(new FileStream(Full(path), mode, access));
            }

            public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share)
            {
                return Task.FromResult<Stream>(new FileStream(Full(path), mode, access, share));
            }

            private string Full(string path)
            {
                var full = Path.GetFullPath(Path.Combine(_root, path ?? string.Empty));
                if (!full.StartsWith(_root, StringComparison.Ordinal))
                {
                    throw new UnauthorizedAccessException("Path leaves the application store: " + path);
                }

                return full;
            }
        }
    }
}
