using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using Calnorex.ApiServer;
using Calnorex.Stubs.FormsPlatform;
using Microsoft.AspNetCore.Builder;
using Prism.Ioc;
using Xamarin.Forms;
using Xunit;

namespace Calnorex.Dorvenia.Tests
{
    /// <summary>
    /// The app as the host starts it, on one main thread, against the API stand-in on a free
    /// loopback port, with its data in a temporary folder.
    /// </summary>
    public static class AppSession
    {
        private static readonly BlockingCollection<Action> _mainThread = new BlockingCollection<Action>();
        private static WebApplication _server;
        private static readonly List<Sharpnado.Tasks.ITaskMonitor> _monitors = new List<Sharpnado.Tasks.ITaskMonitor>();

        /// <summary>
        /// The background work the app's view models started since the last log in.
        /// </summary>
        private static Sharpnado.Tasks.ITaskMonitor[] Monitors
        {
            get
            {
                lock (_monitors)
                    return _monitors.ToArray();
            }
        }

        private static readonly List<string> _printed = new List<string>();

        /// <summary>
        /// What the host printed: pages, popups, device requests; a copy, since the app prints from
        /// other threads too.
        /// </summary>
        public static List<string> Printed
        {
            get
            {
                lock (_printed)
                    return _printed.ToList();
            }
        }

        public static string ServerUrl { get; private set; }

        public static WebApplication Server => _server;

        static AppSession()
        {
            Environment.SetEnvironmentVariable("DORVENIA_APPDATA", Path.Combine(Path.GetTempPath(), "dorvenia-tests-" + Guid.NewGuid().ToString("N")));
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            ServerUrl = $"http://127.0.0.1:{((IPEndPoint)listener.LocalEndpoint).Port}";
            listener.Stop();
            _server = ApiServerHost.Start(ServerUrl);
            Sharpnado.Tasks.TaskMonitor.Created += (s, monitor) => { lock (_monitors) _monitors.Add(monitor); };
            new Thread(() =>
            {
                HeadlessPlatform.Init();
                foreach (var action in _mainThread.GetConsumingEnumerable())
                    action();
            }) { IsBackground = true, Name = "app main thread" }.Start();
        }

        /// <summary>
        /// Runs <paramref name="work"/> on the app's main thread, pumping it until the work ends.
        /// </summary>
        public static void Run(Func<Task> work, int seconds = 60)
        {
            OnMainThread(() => HeadlessPlatform.Run(work, TimeSpan.FromSeconds(seconds)));
        }

        /// <summary>
        /// Runs <paramref name="action"/> on the app's main thread as the host's own code runs
        /// there, outside any work that a test pumps.
        /// </summary>
        public static void OnMainThread(Action action)
        {
            var done = new TaskCompletionSource<bool>();
            _mainThread.Add(() =>
            {
                try
                {
                    action();
                    done.SetResult(true);
                }
                catch (Exception ex)
                {
                    done.SetException(ex);
                }
            });
            done.Task.GetAwaiter().GetResult();
        }

        /// <summary>
        /// Starts a new App as the host does; the popups a previous test left open are closed, as
        /// a new start of the app would. With <paramref name="keepServer"/>, no server URL is given,
        /// as to a host started without one.
        /// </summary>
        public static App Start(bool keepServer = false)
        {
            lock (_printed)
                _printed.Clear();
            if (Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopupStack.Count > 0)
                _ = Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAllAsync(false);
            return Host.Program.Start(keepServer ? null : ServerUrl, x => { lock (_printed) _printed.Add(x); });
        }

        /// <summary>
        /// Starts the app and logs in on its login page as a user does, with no fingerprint sensor,
        /// after the previous user, if another, logged out; returns once the tabbed home is shown
        /// after the first sync.
        /// </summary>
        public static async Task<App> LogIn(string login = "jdupont", string password = "Ble2026!")
        {
            await PreviousAppQuiet();
            Plugin.Fingerprint.SimulatedSensor.Available = false;
            var preferences = new Helpers.PreferencesHelper();
            if (preferences.UserLogin != login)
            {
                // Another user's session ends as the menu's log out ends it.
                preferences.DeleteToken();
                preferences.SelectedFolderId = null;
                preferences.SelectedCompanyId = null;
                preferences.SelectedCompanyName = string.Empty;
                preferences.UserCompanyIds = string.Empty;
            }
            var viewModel = await StartOnLoginPage();
            viewModel.Login = login;
            viewModel.Password = password;
            viewModel.LoginCommand.Execute();
            var app = (App)Application.Current;
            await Until(() => (app.MainPage as NavigationPage)?.RootPage is TabbedPage && WasPrinted("[page] /NavigationPage/MyTabbedPage"), 60);
            return app;
        }

        /// <summary>
        /// Starts the app once the previous test's app finished what it was loading; returns the
        /// login page's view model once the page filled the form from the stored user, as it does
        /// before the user types.
        /// </summary>
        public static async Task<ViewModels.AuthenticationPageViewModel> StartOnLoginPage()
        {
            await PreviousAppQuiet();
            lock (_monitors)
                _monitors.Clear();
            Start();
            await Until(() => CurrentPage?.BindingContext is ViewModels.AuthenticationPageViewModel);
            var pageWork = Monitors;
            await Until(() => pageWork.All(x => x.IsCompleted));
            return (ViewModels.AuthenticationPageViewModel)CurrentPage.BindingContext;
        }

        /// <summary>
        /// Waits until the previous test's app finished what it was loading from the API stand-in.
        /// </summary>
        public static Task PreviousAppQuiet()
        {
            var server = ApiServerHost.StateOf(_server);
            return Until(() => server.InFlight == 0 && DateTime.Now - server.LastAnswer > TimeSpan.FromMilliseconds(500), 30);
        }

        private static IEnumerable<string> Labels(Element e) => (e is Label l ? new[] { l.Text } : new string[0]).Concat(e.LogicalChildren.SelectMany(Labels));

        /// <summary>
        /// Opens the menu from the page on top, then the entry for <paramref name="page"/>; returns
        /// the view model of the page it opens once it is <paramref name="ready"/> and not busy.
        /// </summary>
        public static async Task<T> OpenFromMenu<T>(Commons.Enums.NavigationPageEnum page, Func<T, bool> ready = null) where T : class
        {
            ((ViewModels.ViewModelBase)CurrentPage.BindingContext).OnNavigateCommand.Execute(Commons.Enums.NavigationPageEnum.Menu);
            await Until(() => CurrentPage?.BindingContext is ViewModels.MenuPageViewModel menu && menu.Items != null && !menu.IsBusy);
            ((ViewModels.ViewModelBase)CurrentPage.BindingContext).OnNavigateCommand.Execute(page);
            await Until(() => CurrentPage?.BindingContext is T vm && (ready == null || ready(vm)) && !((ViewModels.ViewModelBase)(object)vm).IsBusy);
            return (T)CurrentPage.BindingContext;
        }

        /// <summary>
        /// <paramref name="element"/> and every element under it in its logical tree.
        /// </summary>
        public static IEnumerable<Element> Descendants(Element element)
            => new[] { element }.Concat(element.LogicalChildren.SelectMany(Descendants));

        /// <summary>
        /// Whether the host printed a line starting with <paramref name="start"/>.
        /// </summary>
        public static bool WasPrinted(string start)
        {
            return Printed.Any(x => x.StartsWith(start));
        }

        /// <summary>
        /// Pumps until <paramref name="condition"/> holds; fails after the timeout.
        /// </summary>
        public static async Task Until(Func<bool> condition, int seconds = 20)
        {
            var end = DateTime.Now.AddSeconds(seconds);
            while (!condition())
            {
                if (DateTime.Now > end)
                    throw new TimeoutException("Waited in vain; popups: " + string.Join(", ", Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopupStack.Select(x => x.GetType().Name + "(" + string.Join("|", x.LogicalChildren.OfType<Xamarin.Forms.Element>().SelectMany(Labels)) + ")"))
                        + "; printed: " + string.Join(Environment.NewLine, Printed));
                await Task.Delay(20);
            }
        }

        /// <summary>
        /// The page on top of the app: the current page of the navigation or tabbed page.
        /// </summary>
        public static Page CurrentPage
        {
            get
            {
                Page page = Application.Current?.MainPage;
                while (true)
                {
                    if (page is NavigationPage navigation)
                        page = navigation.CurrentPage;
                    else if (page is TabbedPage tabbed && tabbed.CurrentPage != null)
                        page = tabbed.CurrentPage;
                    else
                        return page;
                }
            }
        }
    }

    /// <summary>
    /// The tests that run the app share its main thread and server, one at a time.
    /// </summary>
    [CollectionDefinition("App", DisableParallelization = true)]
    public class AppCollection
    {
    }
}
