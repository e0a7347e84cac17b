// Stand-in for Plugin.LocalNotification (not served here): notifications are not drawn; each one shown
// is kept in LocalNotificationCenter.Current.Shown and announced by its NotificationShown event.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Plugin.LocalNotification
{
    /// <summary>A notification to show.</summary>
    public class NotificationRequest
    {
        public int NotificationId { get; set; }

        public string Title { get; set; }

        public string Description { get; set; }
    }

    /// <summary>The device's notification tray.</summary>
    public class LocalNotificationCenter
    {
        private readonly List<NotificationRequest> _shown = new List<NotificationRequest>();

        /// <summary>The tray of this device.</summary>
        public static LocalNotificationCenter Current { get; } = new LocalNotificationCenter();

        /// <summary>Test hook: raised for each notification shown.</summary>
        public event EventHandler<NotificationRequest> NotificationShown;

        /// <summary>Test hook: the notifications shown, oldest first (a repeated id replaces the older one).</summary>
        public IReadOnlyList<NotificationRequest> Shown
        {
            get
            {
                lock (_shown)
                {
                    return _shown.ToArray();
                }
            }
        }

        /// <summary>Shows a notification; returns true.</summary>
        public Task<bool> Show(NotificationRequest request)
        {
            if (request == null)
            {
                throw new ArgumentNullException(nameof(request));
            }
            lock (_shown)
            {
                _shown.RemoveAll(x => x.NotificationId == request.NotificationId);
                _shown.Add(request);
            }
            NotificationShown?.Invoke(this, request);
            return Task.FromResult(true);
        }

        /// <summary>Test hook: empties the tray.</summary>
        public void Clear()
        {
            lock (_shown)
            {
                _shown.Clear();
            }
        }
    }
}
