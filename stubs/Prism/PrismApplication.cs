// Stand-in for Prism (Prism.Core/Prism.Forms, not served here): the application base class that builds the
// container, runs the registrations and starts the app, plus IPlatformInitializer and IActiveAware.
using System;
using Prism.Ioc;
using Prism.Navigation;
using Xamarin.Forms;

namespace Prism
{
    /// <summary>Lets a platform project add its own registrations before the app's.</summary>
    public interface IPlatformInitializer
    {
        /// <summary>Registers the platform's services.</summary>
        void RegisterTypes(IContainerRegistry containerRegistry);
    }

    /// <summary>Told when its page becomes or stops being the selected tab.</summary>
    public interface IActiveAware
    {
        /// <summary>Whether the page is the selected tab; set by the navigation service.</summary>
        bool IsActive { get; set; }

        /// <summary>Raised by the implementer when <see cref="IsActive"/> changes.</summary>
        event EventHandler IsActiveChanged;
    }

    /// <summary>
    /// Application base: creates the container, registers the built-in services (INavigationService bound to the
    /// page being built, "NavigationPage"), runs the platform's and the app's RegisterTypes, then OnInitialized.
    /// </summary>
    public abstract class PrismApplication : Application
    {
        /// <summary>Raised after every navigation request of any navigation service (for hosts and logs).</summary>
        public static event EventHandler<PrismNavigatedEventArgs> Navigated;

        /// <summary>Builds the container and starts the app.</summary>
        protected PrismApplication(IPlatformInitializer initializer = null)
        {
            var container = new PrismContainer();
            Container = container;
            container.RegisterInstance<Application>(this);
            container.RegisterForNavigation<NavigationPage>();
            // Resolved without a page (from the app or a service), the navigation service works on the visible page.
            container.Register<INavigationService>(c => new PageNavigationService(container, null));
            initializer?.RegisterTypes(container);
            RegisterTypes(container);
            NavigationService = container.Resolve<INavigationService>();
            OnInitialized();
        }

        /// <summary>The container filled by RegisterTypes.</summary>
        public IContainerProvider Container { get; }

        /// <summary>The application-level navigation service (acts on the visible page).</summary>
        public INavigationService NavigationService { get; }

        /// <summary>Registers the app's pages and services.</summary>
        protected abstract void RegisterTypes(IContainerRegistry containerRegistry);

        /// <summary>Starts the app (usually by navigating to the first page).</summary>
        protected abstract void OnInitialized();

        /// <summary>Reports a finished navigation request to <see cref="Navigated"/>.</summary>
        internal static void RaiseNavigated(object sender, PrismNavigatedEventArgs args)
        {
            Navigated?.Invoke(sender, args);
        }
    }
}
