using System;
using System.Linq;
using Calnorex.Dorvenia;
using Calnorex.Dorvenia.Commons;
using Calnorex.Dorvenia.Droid;
using Calnorex.Stubs.FormsPlatform;
using Plugin.LocalNotification;
using Prism;
using Rg.Plugins.Popup.Services;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Calnorex.Dorvenia.Host
{
    /// <summary>
    /// Starts the app as the Android host does: the Forms platform, the server setting, then
    /// <c>new App(platformInitializer)</c> and the main-thread loop. It prints each page the app
    /// navigates to, each popup it shows and what the device stand-ins record.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// Arguments: [server URL] [seconds to run]; the server URL may also come from
        /// DORVENIA_SERVER_URL (without either, the stored one, else http://127.0.0.1:5080). Without
        /// a duration it runs until stopped.
        /// </summary>
        public static void Main(string[] args)
        {
            var serverUrl = args.FirstOrDefault(x => x.StartsWith("http"))
                ?? Environment.GetEnvironmentVariable("DORVENIA_SERVER_URL");
            var seconds = args.Select(x => int.TryParse(x, out var s) ? s : 0).FirstOrDefault(x => x > 0);

            var app = Start(serverUrl, Console.WriteLine);
            Console.WriteLine($"Calnorex Dorvenia started on {Preferences.Get(PreferencesKey.ServerUrl, string.Empty)}; data in {FileSystem.AppDataDirectory}");
            var end = seconds > 0 ? DateTime.Now.AddSeconds(seconds) : DateTime.MaxValue;
            while (DateTime.Now < end)
                HeadlessPlatform.Pump(TimeSpan.FromMilliseconds(200));
            app.SendSleep();
        }

        /// <summary>
        /// Sets the platform up, points the app at <paramref name="serverUrl"/> when one is given (else
        /// the app keeps the server it stored, or gets http://127.0.0.1:5080 the first time), creates
        /// and starts the app; <paramref name="print"/> receives what the app shows.
        /// </summary>
        public static App Start(string serverUrl, Action<string> print)
        {
            HeadlessPlatform.Init();
            if (serverUrl != null || Preferences.Get(PreferencesKey.ServerUrl, (string)null) == null)
                Preferences.Set(PreferencesKey.ServerUrl, serverUrl ?? "http://127.0.0.1:5080");

            PrismApplication.Navigated += (s, e) => print(e.Success ? $"[page] {e.Path}" : $"[page] {e.Uri} failed: {e.Exception?.Message}");
            PopupNavigation.Instance.Pushed += (s, popup) => print($"[popup] {popup.GetType().Name}: {string.Join(" | ", Texts(popup))}");
            DeviceRecorder.Recorded += (s, request) => print($"[device] {request.Kind}: {request.Details}");
            LocalNotificationCenter.Current.NotificationShown += (s, n) => print($"[notification] {n.Title}: {n.Description}");

            var app = new App(new PlatformInitializer());
            HeadlessPlatform.Start(app);
            return app;
        }

        /// <summary>
        /// The texts of the labels that a popup shows.
        /// </summary>
        private static System.Collections.Generic.IEnumerable<string> Texts(Element element)
            => element.LogicalChildren.SelectMany(x => (x is Label label && !string.IsNullOrEmpty(label.Text) ? new[] { label.Text } : new string[0]).Concat(Texts(x)));
    }
}
