// Stand-in for Xamarin.Essentials MainThread: hands work to Xamarin.Forms' dispatcher when a Forms
// platform is set up (Device.PlatformServices), else runs it inline on the calling thread.
using System;
using Xamarin.Forms;

namespace Xamarin.Essentials
{
    /// <summary>Runs code on the UI thread.</summary>
    public static class MainThread
    {
        /// <summary>True when no Forms dispatcher exists or the caller is on its thread.</summary>
        public static bool IsMainThread => !HasFormsDispatcher() || !Device.IsInvokeRequired;

        /// <summary>Queues the action on the Forms UI thread, or runs it at once when there is none.</summary>
        public static void BeginInvokeOnMainThread(Action action)
        {
            if (action == null)
            {
                throw new ArgumentNullException(nameof(action));
            }
            if (HasFormsDispatcher())
            {
                Device.BeginInvokeOnMainThread(action);
            }
            else
            {
                action();
            }
        }

        private static bool HasFormsDispatcher()
        {
            try
            {
                return Device.PlatformServices != null;
            }
            catch (InvalidOperationException)
            {
                return false;
            }
        }
    }
}
