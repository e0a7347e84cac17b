// Stand-in for what the Android renderers do around pages: mark views as having a platform (so they measure
// and lay out), and send Appearing/Disappearing when the main page, a modal, a navigation stack or a tab changes.
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Xamarin.Forms;

namespace Calnorex.Stubs.FormsPlatform
{
    /// <summary>Page lifecycle of one started <see cref="Application"/>, driven by its own navigation events.</summary>
    internal sealed class HeadlessLifecycle
    {
        private readonly Application _application;
        private readonly HashSet<Page> _wired = new HashSet<Page>();
        private readonly List<Page> _modals = new List<Page>();

        public HeadlessLifecycle(Application application)
        {
            _application = application;
            application.DescendantAdded += (s, e) => EnablePlatform(e.Element);
            application.PropertyChanging += OnApplicationPropertyChanging;
            application.PropertyChanged += OnApplicationPropertyChanged;
            application.ModalPushing += (s, e) => TopPage()?.SendDisappearing();
            application.ModalPushed += (s, e) =>
            {
                _modals.Add(e.Modal);
                Show(e.Modal);
            };
            application.ModalPopping += (s, e) => e.Modal.SendDisappearing();
            application.ModalPopped += (s, e) =>
            {
                _modals.Remove(e.Modal);
                Show(TopPage());
            };
        }

        /// <summary>Marks the element and its logical descendants as rendered, as a renderer would.</summary>
        public static void EnablePlatform(Element element)
        {
            if (element is VisualElement visual)
            {
                visual.IsPlatformEnabled = true;
            }

            foreach (var child in ((IElementController)element).LogicalChildren.ToList())
            {
                EnablePlatform(child);
            }
        }

        /// <summary>Sends Appearing to <paramref name="page"/> (and, through Forms, its current child) and lays it out.</summary>
        public void Show(Page page)
        {
            if (page == null)
            {
                return;
            }

            Wire(page);
            EnablePlatform(page);
            page.SendAppearing();
            HeadlessPlatform.ApplyLayout(TopPage() ?? page);
        }

        private Page TopPage()
        {
            return _modals.Count > 0 ? _modals[_modals.Count - 1] : _application.MainPage;
        }

        private bool IsOnScreen(Page page)
        {
            var top = TopPage();
            while (page != null)
            {
                if (page == top)
                {
                    return true;
                }

                switch (page.Parent)
                {
                    case NavigationPage navigation when navigation.CurrentPage == page:
                    case TabbedPage tabs when tabs.CurrentPage == page:
                    case CarouselPage carousel when carousel.CurrentPage == page:
                    case FlyoutPage flyout when flyout.Detail == page || (flyout.Flyout == page && flyout.IsPresented):
                        page = (Page)page.Parent;
                        break;
                    default:
                        return false;
                }
            }

            return false;
        }

        private void Wire(Page page)
        {
            if (!_wired.Add(page))
            {
                return;
            }

            switch (page)
            {
                case NavigationPage navigation:
                    navigation.Pushed += (s, e) =>
                    {
                        if (IsOnScreen(navigation))
                        {
                            var stack = navigation.Navigation.NavigationStack;
                            if (stack.Count > 1)
                            {
                                stack[stack.Count - 2].SendDisappearing();
                            }

                            Show(e.Page);
                        }
                    };
                    navigation.Popped += (s, e) => SwapIfShown(navigation, e.Page, navigation.CurrentPage);
                    navigation.PoppedToRoot += (s, e) =>
                    {
                        foreach (var popped in ((PoppedToRootEventArgs)e).PoppedPages)
                        {
                            popped.SendDisappearing();
                        }

                        SwapIfShown(navigation, null, navigation.CurrentPage);
                    };
                    break;
                case TabbedPage tabs:
                    tabs.PropertyChanging += (s, e) =>
                    {
                        if (e.PropertyName == nameof(TabbedPage.CurrentPage) && IsOnScreen(tabs))
                        {
                            tabs.CurrentPage?.SendDisappearing();
                        }
                    };
                    tabs.CurrentPageChanged += (s, e) => SwapIfShown(tabs, null, tabs.CurrentPage);
                    break;
                case FlyoutPage flyout:
                    flyout.PropertyChanging += (s, e) =>
                    {
                        if (e.PropertyName == nameof(FlyoutPage.Detail) && IsOnScreen(flyout))
                        {
                            flyout.Detail?.SendDisappearing();
                        }
                    };
                    flyout.PropertyChanged += (s, e) =>
                    {
                        if (e.PropertyName == nameof(FlyoutPage.Detail))
                        {
                            SwapIfShown(flyout, null, flyout.Detail);
                        }
                    };
                    break;
            }

            foreach (var child in ((IElementController)page).LogicalChildren.OfType<Page>())
            {
                Wire(child);
            }
        }

        private void SwapIfShown(Page container, Page leaving, Page coming)
        {
            leaving?.SendDisappearing();
            if (IsOnScreen(container))
            {
                Show(coming);
            }
        }

        private void OnApplicationPropertyChanging(object sender, Xamarin.Forms.PropertyChangingEventArgs e)
        {
            if (e.PropertyName == nameof(Application.MainPage))
            {
                _application.MainPage?.SendDisappearing();
            }
        }

        private void OnApplicationPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(Application.MainPage) && _modals.Count == 0)
            {
                Show(_application.MainPage);
            }
        }
    }
}
