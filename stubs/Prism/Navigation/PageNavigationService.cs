// Stand-in for Prism (Prism.Core/Prism.Forms, not served here): the page navigation service. It builds pages from
// their registered names, binds their view models, keeps Application.MainPage / NavigationPage / TabbedPage in
// step with the uri, and calls the navigation lifecycle interfaces on pages and view models.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Prism.AppModel;
using Prism.Ioc;
using Xamarin.Forms;

namespace Prism.Navigation
{
    /// <summary>
    /// Navigation service bound to one page (the page whose view model received it) or, with no page, to the
    /// visible page. A page that has left the navigation tree also falls back to the visible page.
    /// </summary>
    internal sealed class PageNavigationService : INavigationService
    {
        private static readonly ConditionalWeakTable<Page, string> _names = new ConditionalWeakTable<Page, string>();
        private static readonly ConcurrentDictionary<Type, Type> _conventionViewModels = new ConcurrentDictionary<Type, Type>();
        private readonly PrismContainer _container;

        /// <summary>Creates a service for <paramref name="page"/> (null: the visible page).</summary>
        public PageNavigationService(PrismContainer container, Page page)
        {
            _container = container;
            Page = page;
        }

        /// <summary>The page this service navigates from.</summary>
        internal Page Page { get; set; }

        private Page CurrentPage => Page != null && IsAttached(Page) ? Page : VisiblePage();

        public Task<INavigationResult> NavigateAsync(Uri uri, INavigationParameters parameters = null)
        {
            var text = uri == null ? null : uri.IsAbsoluteUri ? uri.PathAndQuery : uri.OriginalString;
            return NavigateAsync(text, parameters);
        }

        public Task<INavigationResult> NavigateAsync(string name, INavigationParameters parameters = null)
        {
            return RunAsync("Navigate", name, names => NavigateCoreAsync(name, parameters, names));
        }

        public Task<INavigationResult> GoBackAsync(INavigationParameters parameters = null)
        {
            return RunAsync("GoBack", string.Empty, names => PopAsync(1, parameters, true, names));
        }

        public Task<INavigationResult> SelectTabAsync(string name, INavigationParameters parameters = null)
        {
            return RunAsync("SelectTab", name, names => SelectTabCoreAsync(name, parameters, names));
        }

        public string GetNavigationUriPath() => BuildPath(CurrentPage);

        /// <summary>Runs one request, catches its failure into the result and reports it to PrismApplication.Navigated.</summary>
        private async Task<INavigationResult> RunAsync(string kind, string uri, Func<List<string>, Task> action)
        {
            var names = new List<string>();
            var result = new NavigationResult();
            try
            {
                await action(names);
                result.Success = true;
            }
            catch (Exception ex)
            {
                result.Exception = ex;
            }
            PrismApplication.RaiseNavigated(this, new PrismNavigatedEventArgs
            {
                Kind = kind,
                Uri = uri,
                Pages = names,
                Path = BuildPath(VisiblePage()),
                Success = result.Success,
                Exception = result.Exception,
            });
            return result;
        }

        private async Task NavigateCoreAsync(string uri, INavigationParameters parameters, List<string> names)
        {
            if (string.IsNullOrWhiteSpace(uri))
            {
                throw new ArgumentException("The navigation uri is empty.", nameof(uri));
            }
            var absolute = uri.StartsWith("/", StringComparison.Ordinal);
            var segments = uri.Split('/', StringSplitOptions.RemoveEmptyEntries)
                .Select(part =>
                {
                    var index = part.IndexOf('?');
                    return index < 0 ? (Name: part, Query: (string)null) : (Name: part.Substring(0, index), Query: part.Substring(index + 1));
                })
                .ToList();
            var pops = absolute ? 0 : segments.TakeWhile(s => s.Name == "..").Count();
            var rest = segments.Skip(pops).ToList();
            if (rest.Any(s => s.Name == ".."))
            {
                throw new NotSupportedException($"'..' is only allowed at the start of a relative uri: '{uri}'.");
            }
            if (pops > 0)
            {
                await PopAsync(pops, parameters, rest.Count == 0, names);
            }
            if (rest.Count > 0)
            {
                await BuildChainAsync(rest, parameters, absolute, names);
            }
        }

        /// <summary>Creates the pages of <paramref name="segments"/>, attaches them (new root or pushes) and notifies.</summary>
        private async Task BuildChainAsync(List<(string Name, string Query)> segments, INavigationParameters parameters, bool absolute, List<string> names)
        {
            var application = Application.Current ?? throw new InvalidOperationException("There is no current Application.");
            var liveNav = absolute ? null : FindNavigationPage(CurrentPage);
            var nav = liveNav;
            Page newRoot = null;
            TabbedPage tabs = null;
            var livePushes = new List<Page>();
            var created = new List<(Page Page, NavigationParameters Parameters)>();
            foreach (var segment in segments)
            {
                var query = new NavigationParameters(segment.Query);
                var pageParameters = NavigationParameters.Combine(NavigationMode.New, query, parameters);
                names.Add(segment.Name);
                var existingTab = tabs == null ? null : FindTab(tabs, segment.Name);
                if (existingTab != null)
                {
                    tabs.CurrentPage = existingTab;
                    continue;
                }
                var page = await CreatePageAsync(segment.Name, query, pageParameters, created);
                if (nav == null)
                {
                    if (newRoot != null)
                    {
                        throw new InvalidOperationException($"Cannot show '{segment.Name}' after '{names[0]}': there is no NavigationPage to push it on.");
                    }
                    newRoot = page;
                }
                else if (nav == liveNav)
                {
                    livePushes.Add(page);
                }
                else
                {
                    await nav.PushAsync(page, false);
                }
                nav = page as NavigationPage ?? nav;
                tabs = page as TabbedPage ?? tabs;
            }

            var oldRoot = application.MainPage;
            var leaving = NavigationParameters.Combine(NavigationMode.New, parameters);
            ForVisible(oldRoot, (INavigatedAware a) => a.OnNavigatedFrom(leaving));
            if (newRoot != null)
            {
                application.MainPage = newRoot;
                if (oldRoot != null && oldRoot != newRoot)
                {
                    DestroyTree(oldRoot);
                }
            }
            foreach (var page in livePushes)
            {
                await liveNav.PushAsync(page, false);
            }
            foreach (var (page, pageParameters) in created)
            {
                ForTargets(page, (INavigatedAware a) => a.OnNavigatedTo(pageParameters));
            }
        }

        /// <summary>Pops <paramref name="count"/> pages off the stack holding the current page.</summary>
        private async Task PopAsync(int count, INavigationParameters parameters, bool notifyUncovered, List<string> names)
        {
            var nav = FindNavigationPage(CurrentPage) ?? throw new InvalidOperationException("There is no NavigationPage to go back in.");
            var stack = nav.Navigation.NavigationStack.ToList();
            if (count >= stack.Count)
            {
                throw new InvalidOperationException($"Cannot go back {count} page(s): the navigation stack holds {stack.Count}.");
            }
            var popped = stack.Skip(stack.Count - count).ToList();
            var uncovered = stack[stack.Count - count - 1];
            var leaving = NavigationParameters.Combine(NavigationMode.Back, parameters);
            ForVisible(popped.Last(), (INavigatedAware a) => a.OnNavigatedFrom(leaving));
            foreach (var page in popped.Take(count - 1))
            {
                nav.Navigation.RemovePage(page);
            }
            await nav.PopAsync(false);
            for (var i = popped.Count - 1; i >= 0; i--)
            {
                DestroyTree(popped[i]);
            }
            names.Add(NameOf(uncovered));
            if (notifyUncovered)
            {
                var arriving = NavigationParameters.Combine(NavigationMode.Back, parameters);
                ForVisible(uncovered, (INavigatedAware a) => a.OnNavigatedTo(arriving));
            }
        }

        private Task SelectTabCoreAsync(string name, INavigationParameters parameters, List<string> names)
        {
            TabbedPage tabs = null;
            for (Element element = CurrentPage; element != null && tabs == null; element = element.Parent)
            {
                tabs = element as TabbedPage;
            }
            tabs ??= Descend(Application.Current?.MainPage).OfType<TabbedPage>().LastOrDefault()
                ?? throw new InvalidOperationException("There is no TabbedPage to select a tab in.");
            var target = FindTab(tabs, name) ?? throw new InvalidOperationException($"The TabbedPage has no tab named '{name}'.");
            names.Add(name);
            if (tabs.CurrentPage != target)
            {
                var leaving = NavigationParameters.Combine(NavigationMode.New, parameters);
                var arriving = NavigationParameters.Combine(NavigationMode.New, parameters);
                ForTargets(tabs.CurrentPage, (INavigatedAware a) => a.OnNavigatedFrom(leaving));
                tabs.CurrentPage = target;
                ForTargets(target, (INavigatedAware a) => a.OnNavigatedTo(arriving));
            }
            return Task.CompletedTask;
        }

        /// <summary>Builds the page registered as <paramref name="name"/>, its view model, and (for a TabbedPage) its tabs.</summary>
        private async Task<Page> CreatePageAsync(string name, NavigationParameters query, NavigationParameters parameters,
            List<(Page, NavigationParameters)> created)
        {
            if (!_container.TryGetView(name, out var registration))
            {
                throw new InvalidOperationException($"No page is registered for navigation as '{name}'.");
            }
            var service = new PageNavigationService(_container, null);
            var page = (Page)_container.Resolve(registration.ViewType, (typeof(INavigationService), service));
            service.Page = page;
            _names.AddOrUpdate(page, name);
            var viewModelType = registration.ViewModelType ?? _conventionViewModels.GetOrAdd(registration.ViewType, FindViewModelByConvention);
            if (viewModelType != null)
            {
                page.BindingContext = _container.Resolve(viewModelType, (typeof(INavigationService), service));
            }
            page.Appearing += (s, e) => ForTargets(page, (IPageLifecycleAware a) => a.OnAppearing());
            page.Disappearing += (s, e) => ForTargets(page, (IPageLifecycleAware a) => a.OnDisappearing());
            created.Add((page, parameters));
            ForTargets(page, (IInitialize a) => a.Initialize(parameters));
            foreach (var target in Targets(page).OfType<IInitializeAsync>())
            {
                await target.InitializeAsync(parameters);
            }

            if (page is TabbedPage tabs)
            {
                foreach (var tabName in query.GetValues<string>("createTab"))
                {
                    var tabParameters = NavigationParameters.Combine(NavigationMode.New, parameters);
                    tabs.Children.Add(await CreatePageAsync(tabName, new NavigationParameters(), tabParameters, created));
                }
                var selected = query.GetValue<string>("selectedTab");
                if (!string.IsNullOrEmpty(selected))
                {
                    tabs.CurrentPage = FindTab(tabs, selected) ?? throw new InvalidOperationException($"selectedTab '{selected}' is not one of the tabs.");
                }
                var active = tabs.CurrentPage;
                SetActive(active, true);
                tabs.CurrentPageChanged += (s, e) =>
                {
                    SetActive(active, false);
                    active = tabs.CurrentPage;
                    SetActive(active, true);
                };
            }
            return page;
        }

        private static Type FindViewModelByConvention(Type viewType)
        {
            var candidates = new[] { viewType.Name + "ViewModel", viewType.Name + "Model" };
            return viewType.Assembly.GetTypes().FirstOrDefault(t => candidates.Contains(t.Name) && t.IsClass && !t.IsAbstract);
        }

        private static void SetActive(Page page, bool value)
        {
            ForTargets(page, (IActiveAware a) =>
            {
                if (a.IsActive != value)
                {
                    a.IsActive = value;
                }
            });
        }

        /// <summary>Calls IDestructible on every page (and view model) of the tree rooted at <paramref name="page"/>.</summary>
        private static void DestroyTree(Page page)
        {
            switch (page)
            {
                case NavigationPage nav:
                    foreach (var child in nav.Navigation.NavigationStack.Reverse())
                    {
                        DestroyTree(child);
                    }
                    break;
                case TabbedPage tabs:
                    foreach (var child in tabs.Children.Reverse())
                    {
                        DestroyTree(child);
                    }
                    break;
            }
            ForTargets(page, (IDestructible a) => a.Destroy());
        }

        /// <summary>The page and its own view model (each once).</summary>
        private static IEnumerable<object> Targets(Page page)
        {
            if (page == null)
            {
                yield break;
            }
            yield return page;
            var context = page.BindingContext;
            var inherited = page.Parent is Page parent && ReferenceEquals(parent.BindingContext, context);
            if (context != null && !ReferenceEquals(context, page) && !inherited)
            {
                yield return context;
            }
        }

        private static void ForTargets<T>(Page page, Action<T> action)
        {
            foreach (var target in Targets(page).OfType<T>().ToList())
            {
                action(target);
            }
        }

        /// <summary>Applies <paramref name="action"/> to <paramref name="page"/> and the pages shown inside it.</summary>
        private static void ForVisible<T>(Page page, Action<T> action)
        {
            foreach (var visible in Descend(page).ToList())
            {
                ForTargets(visible, action);
            }
        }

        /// <summary><paramref name="page"/>, then its current page, and so on down to the visible page.</summary>
        private static IEnumerable<Page> Descend(Page page)
        {
            while (page != null)
            {
                yield return page;
                page = page is NavigationPage nav ? nav.CurrentPage : page is TabbedPage tabs ? tabs.CurrentPage : null;
            }
        }

        private static Page VisiblePage() => Descend(Application.Current?.MainPage).LastOrDefault();

        private static bool IsAttached(Page page)
        {
            Element element = page;
            while (element.Parent is Page parent)
            {
                element = parent;
            }
            return element == Application.Current?.MainPage;
        }

        private static NavigationPage FindNavigationPage(Page page)
        {
            for (Element element = page; element != null; element = element.Parent)
            {
                if (element is NavigationPage nav)
                {
                    return nav;
                }
            }
            return null;
        }

        private static Page FindTab(TabbedPage tabs, string name)
        {
            return tabs.Children.FirstOrDefault(c => NameOf(c) == name || (c is NavigationPage nav && NameOf(nav.RootPage) == name));
        }

        private static string NameOf(Page page) => page == null ? null : _names.TryGetValue(page, out var name) ? name : page.GetType().Name;

        /// <summary>The path from the root down to <paramref name="page"/>; a TabbedPage shows its tabs as a query.</summary>
        internal static string BuildPath(Page page)
        {
            if (page == null)
            {
                return null;
            }
            var segments = new LinkedList<string>();
            Page previous = null;
            for (Element element = page; element is Page current; element = current.Parent)
            {
                switch (current)
                {
                    case NavigationPage nav:
                        var stack = nav.Navigation.NavigationStack.ToList();
                        var index = previous == null ? 0 : stack.IndexOf(previous);
                        for (var i = index - 1; i >= 0; i--)
                        {
                            segments.AddFirst(SegmentOf(stack[i]));
                        }
                        segments.AddFirst(NameOf(nav));
                        break;
                    default:
                        if (!(current.Parent is TabbedPage))
                        {
                            segments.AddFirst(SegmentOf(current));
                        }
                        break;
                }
                previous = current;
            }
            return "/" + string.Join("/", segments);
        }

        /// <summary>The page's name; a TabbedPage adds "?createTab=..&amp;selectedTab=..".</summary>
        private static string SegmentOf(Page page)
        {
            if (!(page is TabbedPage tabs))
            {
                return NameOf(page);
            }
            var query = string.Join("&", tabs.Children.Select(c => "createTab=" + NameOf(c)));
            if (tabs.CurrentPage != null)
            {
                query += "&selectedTab=" + NameOf(tabs.CurrentPage);
            }
            return NameOf(tabs) + "?" + query;
        }
    }
}
