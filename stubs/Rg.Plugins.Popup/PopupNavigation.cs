// Stand-in for Rg.Plugins.Popup (not served here): PopupNavigation.Instance, the stack of popups shown over the
// app, with the push/pop calls the app makes and events a host can print.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Services
{
    /// <summary>Entry point to the popup stack.</summary>
    public static class PopupNavigation
    {
        private static readonly Lazy<PopupNavigationStack> _instance = new Lazy<PopupNavigationStack>(() => new PopupNavigationStack());

        /// <summary>The app-wide popup stack.</summary>
        public static PopupNavigationStack Instance => _instance.Value;
    }

    /// <summary>
    /// A real stack of <see cref="PopupPage"/>s: a pushed popup gets Application.Current as parent (so app
    /// resources and styles resolve) and receives Appearing; a popped one receives Disappearing and is detached.
    /// All changes run on the main thread.
    /// </summary>
    public sealed class PopupNavigationStack
    {
        private readonly List<PopupPage> _stack = new List<PopupPage>();

        internal PopupNavigationStack()
        {
        }

        /// <summary>Raised before a popup is added.</summary>
        public event EventHandler<PopupPage> Pushing;

        /// <summary>Raised after a popup was added and got Appearing.</summary>
        public event EventHandler<PopupPage> Pushed;

        /// <summary>Raised before a popup is removed.</summary>
        public event EventHandler<PopupPage> Popping;

        /// <summary>Raised after a popup got Disappearing and was removed.</summary>
        public event EventHandler<PopupPage> Popped;

        /// <summary>The popups shown, bottom first (the last one is on top).</summary>
        public IReadOnlyList<PopupPage> PopupStack => _stack.AsReadOnly();

        /// <summary>Shows <paramref name="page"/> on top of the stack.</summary>
        public Task PushAsync(PopupPage page, bool animate = true)
        {
            if (page == null)
            {
                throw new ArgumentNullException(nameof(page));
            }

            return OnMainThread(() =>
            {
                if (_stack.Contains(page))
                {
                    throw new InvalidOperationException("The popup is already shown.");
                }

                Pushing?.Invoke(this, page);
                if (Application.Current != null)
                {
                    page.Parent = Application.Current;
                }

                _stack.Add(page);
                page.SendAppearing();
                Pushed?.Invoke(this, page);
            });
        }

        /// <summary>Closes the top popup; fails when none is shown.</summary>
        public Task PopAsync(bool animate = true)
        {
            return OnMainThread(() =>
            {
                if (_stack.Count == 0)
                {
                    throw new InvalidOperationException("No popup is shown.");
                }

                Remove(_stack[_stack.Count - 1]);
            });
        }

        /// <summary>Closes every popup, top first.</summary>
        public Task PopAllAsync(bool animate = true)
        {
            return OnMainThread(() =>
            {
                while (_stack.Count > 0)
                {
                    Remove(_stack[_stack.Count - 1]);
                }
            });
        }

        /// <summary>Closes <paramref name="page"/> wherever it is in the stack; fails when it is not shown.</summary>
        public Task RemovePageAsync(PopupPage page, bool animate = true)
        {
            return OnMainThread(() =>
            {
                if (!_stack.Contains(page))
                {
                    throw new InvalidOperationException("The popup is not shown.");
                }

                Remove(page);
            });
        }

        private void Remove(PopupPage page)
        {
            Popping?.Invoke(this, page);
            page.SendDisappearing();
            _stack.Remove(page);
            if (page.Parent == Application.Current)
            {
                page.Parent = null;
            }

            Popped?.Invoke(this, page);
        }

        private static Task OnMainThread(Action action)
        {
            if (Device.IsInvokeRequired)
            {
                return Device.InvokeOnMainThreadAsync(action);
            }

            try
            {
                action();
                return Task.CompletedTask;
            }
            catch (Exception e)
            {
                return Task.FromException(e);
            }
        }
    }
}
