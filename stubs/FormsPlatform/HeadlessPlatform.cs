// Stand-in for Xamarin.Forms.Forms.Init of the Android platform: installs headless platform services, device
// info, system styles and in-memory Application.Properties so that Forms runs on net10.0 without a screen.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Calnorex.Stubs.FormsPlatform
{
    /// <summary>Entry point of the headless platform: call <see cref="Init"/> once on the thread that will pump.</summary>
    public static class HeadlessPlatform
    {
        private static HeadlessMainThread _mainThread;
        private static HeadlessPlatformServices _services;
        private static readonly ConditionalWeakTable<Application, HeadlessLifecycle> _started = new ConditionalWeakTable<Application, HeadlessLifecycle>();

        /// <summary>The main-thread queue bound by <see cref="Init"/>.</summary>
        public static HeadlessMainThread MainThread => _mainThread ?? throw new InvalidOperationException("Call HeadlessPlatform.Init first.");

        /// <summary>The installed platform services (events for opened URIs and quit requests, theme).</summary>
        public static HeadlessPlatformServices Services => _services ?? throw new InvalidOperationException("Call HeadlessPlatform.Init first.");

        /// <summary>
        /// Makes the calling thread the main thread and installs the headless platform: Device.PlatformServices,
        /// Device.Info (360x640 dp phone, scale 3), idiom Phone, flags, and in DependencyService the system styles
        /// (<see cref="ISystemResourcesProvider"/>) and the Application.Properties store (<see cref="IDeserializer"/>).
        /// Calling it again returns the same queue.
        /// </summary>
        public static HeadlessMainThread Init()
        {
            if (_mainThread != null)
            {
                return _mainThread;
            }

            _mainThread = new HeadlessMainThread();
            _services = new HeadlessPlatformServices(_mainThread);
            Device.PlatformServices = _services;
            Device.Info = new HeadlessDeviceInfo(new Size(360, 640), 3);
            Device.SetIdiom(TargetIdiom.Phone);
            Device.SetFlowDirection(FlowDirection.LeftToRight);
            Device.SetFlags(new List<string>());
            DependencyService.Register<ISystemResourcesProvider, HeadlessSystemResources>();
            DependencyService.Register<IDeserializer, InMemoryPropertiesStore>();
            return _mainThread;
        }

        /// <summary>Runs queued main-thread work until the queue is empty; returns how many items ran.</summary>
        public static int RunPending()
        {
            return MainThread.RunPending();
        }

        /// <summary>Pumps the main thread until <paramref name="condition"/> holds or the timeout (default 10 s) passes.</summary>
        public static bool PumpUntil(Func<bool> condition, TimeSpan? timeout = null)
        {
            return MainThread.PumpUntil(condition, timeout ?? TimeSpan.FromSeconds(10));
        }

        /// <summary>Pumps the main thread for the given time.</summary>
        public static void Pump(TimeSpan duration)
        {
            MainThread.Pump(duration);
        }

        /// <summary>Event loop: runs async work on the main thread, pumping until it ends; returns its result.</summary>
        public static T Run<T>(Func<Task<T>> work, TimeSpan? timeout = null)
        {
            return MainThread.Run(work, timeout);
        }

        /// <summary>Event loop for async work without a result.</summary>
        public static void Run(Func<Task> work, TimeSpan? timeout = null)
        {
            MainThread.Run(work, timeout);
        }

        /// <summary>
        /// Does what the platform does when the app window comes up: Application.SendStart, Appearing on the main
        /// page and a layout pass at screen size; from then on it sends Appearing/Disappearing as the main page,
        /// modals, navigation stacks and tabs change, and marks added views as rendered. Returns the main page.
        /// </summary>
        public static Page Start(Application application)
        {
            if (!_started.TryGetValue(application, out _))
            {
                var lifecycle = new HeadlessLifecycle(application);
                _started.Add(application, lifecycle);
                application.SendStart();
                lifecycle.Show(application.MainPage);
            }

            RunPending();
            return application.MainPage;
        }

        /// <summary>
        /// Marks <paramref name="element"/> and its descendants as rendered, then measures and lays it out at the
        /// given size (default: the screen), as a renderer would, so that Width/Height/Bounds get values.
        /// </summary>
        public static void ApplyLayout(VisualElement element, double width = -1, double height = -1)
        {
            var screen = Device.Info?.ScaledScreenSize ?? new Size(360, 640);
            var w = width > 0 ? width : screen.Width;
            var h = height > 0 ? height : screen.Height;
            HeadlessLifecycle.EnablePlatform(element);
            element.Measure(w, h, MeasureFlags.IncludeMargins);
            element.Layout(new Rectangle(0, 0, w, h));
        }
    }

    /// <summary>Phone-sized device info; the orientation follows the screen's aspect.</summary>
    public sealed class HeadlessDeviceInfo : DeviceInfo
    {
        private readonly Size _scaled;
        private readonly double _scale;

        /// <summary>Creates a device with the given size in device-independent units and pixel scale.</summary>
        public HeadlessDeviceInfo(Size scaledScreenSize, double scalingFactor)
        {
            _scaled = scaledScreenSize;
            _scale = scalingFactor;
            CurrentOrientation = scaledScreenSize.Width > scaledScreenSize.Height ? DeviceOrientation.Landscape : DeviceOrientation.Portrait;
        }

        /// <inheritdoc />
        public override Size PixelScreenSize => new Size(_scaled.Width * _scale, _scaled.Height * _scale);

        /// <inheritdoc />
        public override Size ScaledScreenSize => _scaled;

        /// <inheritdoc />
        public override double ScalingFactor => _scale;
    }

    /// <summary>The platform's system resources: the Device.Styles text styles that XAML reaches with DynamicResource.</summary>
    public sealed class HeadlessSystemResources : ISystemResourcesProvider
    {
        /// <inheritdoc />
        public IResourceDictionary GetSystemResources()
        {
            var dictionary = new ResourceDictionary();
            dictionary[Device.Styles.TitleStyleKey] = TextStyle(NamedSize.Title, FontAttributes.Bold);
            dictionary[Device.Styles.SubtitleStyleKey] = TextStyle(NamedSize.Subtitle, FontAttributes.None);
            dictionary[Device.Styles.BodyStyleKey] = TextStyle(NamedSize.Body, FontAttributes.None);
            dictionary[Device.Styles.CaptionStyleKey] = TextStyle(NamedSize.Caption, FontAttributes.None);
            dictionary[Device.Styles.ListItemTextStyleKey] = TextStyle(NamedSize.Medium, FontAttributes.None);
            dictionary[Device.Styles.ListItemDetailTextStyleKey] = TextStyle(NamedSize.Small, FontAttributes.None);
            return dictionary;
        }

        private static Style TextStyle(NamedSize size, FontAttributes attributes)
        {
            var style = new Style(typeof(Label));
            style.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = Device.GetNamedSize(size, typeof(Label)) });
            style.Setters.Add(new Setter { Property = Label.FontAttributesProperty, Value = attributes });
            return style;
        }
    }

    /// <summary>Application.Properties store kept in memory for the life of the process.</summary>
    public sealed class InMemoryPropertiesStore : IDeserializer
    {
        private static readonly object _gate = new object();
        private static Dictionary<string, object> _saved = new Dictionary<string, object>();

        /// <summary>A copy of what Application.SavePropertiesAsync last saved.</summary>
        public static IDictionary<string, object> Saved
        {
            get
            {
                lock (_gate)
                {
                    return new Dictionary<string, object>(_saved);
                }
            }
        }

        /// <inheritdoc />
        public Task<IDictionary<string, object>> DeserializePropertiesAsync()
        {
            lock (_gate)
            {
                return Task.FromResult<IDictionary<string, object>>(new Dictionary<string, object>(_saved));
            }
        }

        /// <inheritdoc />
        public Task SerializePropertiesAsync(IDictionary<string, object> properties)
        {
            lock (_gate)
            {
                _saved = new Dictionary<string, object>(properties ?? new Dictionary<string, object>());
            }

            return Task.CompletedTask;
        }
    }
}
