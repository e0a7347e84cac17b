// Stand-in for Prism (Prism.Core/Prism.Forms, not served here): the navigation service contract, its result,
// the lifecycle interfaces that pages and view models implement, and the event a host can observe.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Prism.Navigation
{
    /// <summary>Name-based page navigation bound to one page (or to the application when no page).</summary>
    public interface INavigationService
    {
        /// <summary>Navigates to <paramref name="name"/>: "/A/B" replaces the root, "A" pushes, "../" pops.</summary>
        Task<INavigationResult> NavigateAsync(string name, INavigationParameters parameters = null);

        /// <summary>Same as the string overload for a relative or absolute <see cref="Uri"/>.</summary>
        Task<INavigationResult> NavigateAsync(Uri uri, INavigationParameters parameters = null);

        /// <summary>Pops the top page of the navigation stack holding this service's page.</summary>
        Task<INavigationResult> GoBackAsync(INavigationParameters parameters = null);

        /// <summary>Selects the tab registered as <paramref name="name"/> on the TabbedPage holding this page.</summary>
        Task<INavigationResult> SelectTabAsync(string name, INavigationParameters parameters = null);

        /// <summary>The path from the root to this page, e.g. "/NavigationPage/AuthenticationPage".</summary>
        string GetNavigationUriPath();
    }

    /// <summary>Outcome of a navigation; exceptions are caught into it, never thrown.</summary>
    public interface INavigationResult
    {
        /// <summary>Whether the navigation completed.</summary>
        bool Success { get; }

        /// <summary>The failure, when <see cref="Success"/> is false.</summary>
        Exception Exception { get; }
    }

    /// <summary>Default <see cref="INavigationResult"/>.</summary>
    public class NavigationResult : INavigationResult
    {
        /// <inheritdoc/>
        public bool Success { get; set; }

        /// <inheritdoc/>
        public Exception Exception { get; set; }
    }

    /// <summary>Called synchronously on a new page's view model before the page is shown.</summary>
    public interface IInitialize
    {
        /// <summary>Receives the navigation parameters of the page's creation.</summary>
        void Initialize(INavigationParameters parameters);
    }

    /// <summary>Awaited on a new page's view model before the page is shown.</summary>
    public interface IInitializeAsync
    {
        /// <summary>Receives the navigation parameters of the page's creation.</summary>
        Task InitializeAsync(INavigationParameters parameters);
    }

    /// <summary>Told when its page stops or starts being the navigated-to page.</summary>
    public interface INavigatedAware
    {
        /// <summary>The page is being left (covered, popped or replaced).</summary>
        void OnNavigatedFrom(INavigationParameters parameters);

        /// <summary>The page was reached (created or uncovered; see GetNavigationMode()).</summary>
        void OnNavigatedTo(INavigationParameters parameters);
    }

    /// <summary>Same callbacks as <see cref="INavigatedAware"/>.</summary>
    public interface INavigationAware : INavigatedAware
    {
    }

    /// <summary>Told when its page leaves the navigation tree for good.</summary>
    public interface IDestructible
    {
        /// <summary>Releases what the view model holds.</summary>
        void Destroy();
    }

    /// <summary>Data of <see cref="PrismApplication.Navigated"/>: one navigation request and its outcome.</summary>
    public class PrismNavigatedEventArgs : EventArgs
    {
        /// <summary>The kind of request: "Navigate", "GoBack" or "SelectTab".</summary>
        public string Kind { get; set; }

        /// <summary>The requested uri or tab name (empty for GoBack).</summary>
        public string Uri { get; set; }

        /// <summary>The names of the pages created or selected, in order.</summary>
        public IReadOnlyList<string> Pages { get; set; }

        /// <summary>The path of the visible page after the request (see GetNavigationUriPath).</summary>
        public string Path { get; set; }

        /// <summary>Whether the request succeeded.</summary>
        public bool Success { get; set; }

        /// <summary>The failure, if any.</summary>
        public Exception Exception { get; set; }
    }
}

namespace Prism.AppModel
{
    /// <summary>Follows its page's Appearing and Disappearing events.</summary>
    public interface IPageLifecycleAware
    {
        /// <summary>The page appeared.</summary>
        void OnAppearing();

        /// <summary>The page disappeared.</summary>
        void OnDisappearing();
    }
}
