/*
 * Handles incoming push notifications according to their type: it shows a local alert, stores the
 * payload, or both. OnNotificationReceived picks the path. Mix and Silent messages are saved
 * through the database service and then start TryToSync. TryToSync keeps reading pending
 * notifications from the database and passing them to the sync service until none are left. Two
 * instance flags coordinate the work: one makes concurrent saves write one at a time, and the
 * other stops a second sync loop from starting while one is running.
 */
using Calnorex.Dorvenia.Commons.Enums;
using Calnorex.Dorvenia.Model.Entities;
using Calnorex.Dorvenia.Services.Interfaces;
using Microsoft.AppCenter.Analytics;
using Newtonsoft.Json;
using PageUpX.Core.Log;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Plugin.LocalNotification;
using Calnorex.Dorvenia.Model.CustomObjects;

namespace Calnorex.Dorvenia.Services
{
    public class NotificationService : INotificationService
    {
        private readonly IPuxLogger _puxLogger;
        private readonly ISyncService _syncService;
        private readonly IDatabaseService _databaseService;
        /// <summary>
        /// Set while SetNotifications runs. Other saves check it and wait until it clears before
        /// they write.
        /// </summary>
        private bool _isDatabaseLocked = false;
        /// <summary>
        /// True while a TryToSync loop is running. A second call during that time returns at once
        /// instead of waiting.
        /// </summary>
        private bool _isProcessing = false;

        public NotificationService(IPuxLogger puxLogger, ISyncService syncService, IDatabaseService databaseService)
        {
            _puxLogger = puxLogger;
            _syncService = syncService;
            _databaseService = databaseService;
        }

        public async Task OnNotificationReceived(NotificationResult message)
        {
            // The whole message is serialized into the Info line. The second argument fills the
            // logger's calling-method slot.
            _puxLogger.Info(JsonConvert.SerializeObject(message), "OnNotificationReceived");

            // Normal only shows an alert, Silent only saves and syncs, and Mix does both. Any
            // other type gets only the log line above.
            switch (message.Type)
            {
                case NotificationType.Normal:
                    Analytics.TrackEvent($"{DateTime.Now:MM/yyyy}", new Dictionary<string, string> { { "NOTIFICATIONS", "Classique" } });
                    await SendLocalNotification(message.Title, message.Description);
                    break;

                case NotificationType.Mix:
                    Analytics.TrackEvent($"{DateTime.Now:MM/yyyy}", new Dictionary<string, string> { { "NOTIFICATIONS", "Mix" } });
                    await SendLocalNotification(message.Title, message.Description);
                    await SaveNotification(message);
                    await TryToSync();
                    break;

                case NotificationType.Silent:
                    Analytics.TrackEvent($"{DateTime.Now:MM/yyyy}", new Dictionary<string, string> { { "NOTIFICATIONS", "Silencieuse" } });
                    await SaveNotification(message);
                    await TryToSync();
                    break;

                default:
                    break;
            }
        }

        async Task SaveNotification(NotificationResult message)
        {
            string items = string.Empty;
            // res is null when message or Data is null, and GetValueOrDefault then treats that as
            // false.
            var res = message?.Data?.TryGetValue("maj", out items);

            // Split always returns at least one element for a non-null string. So this saves only
            // when Data has a maj key with a non-null value. The whole Data dictionary is stored,
            // not just that entry.
            if (res.GetValueOrDefault() && items?.Split(',') is {} && items.Split(',').Any())
            {
                // Checks every 250 ms until no other save holds the flag, then takes it.
                while (_isDatabaseLocked)
                {
                    await Task.Delay(250);
                }

                _isDatabaseLocked = true;
                await _databaseService.SetNotifications(message.Data);
                _isDatabaseLocked = false;
            }
        }

        public async Task TryToSync()
        {
            // Nothing syncs while the database service reports the token as not valid. Stored
            // notifications stay in place for a later call.
            if (_databaseService.IsTokenValide())
            {
                if (!_isProcessing)
                {
                    _isProcessing = true;
                    try
                    {
                        var notifications = await _databaseService.GetNotifications();
                        // The list is read again after each sync, so items saved during a sync are
                        // picked up too. The loop ends only when GetNotifications returns null or
                        // an empty list.
                        while (notifications is {} &&  notifications.Any())
                        {
                            await _syncService.SyncFromNotification(notifications);
                            notifications = await _databaseService.GetNotifications();
                        }
                    }
                    finally
                    {
                        // The flag is cleared even when a sync call throws.
                        _isProcessing = false;
                    }
                }
            }
        }

        public async Task SendLocalNotification(string title, string body)
        {
            // The id is the current minute and second read as a number: 14:05:09 gives "0509",
            // which parses to 509. Ids therefore range from 0 to 5959 and repeat every hour.
            var notification = new NotificationRequest
            {
                NotificationId = int.Parse(DateTime.Now.ToString("mmss")),
                Title = title,
                Description = body,
            };

            await LocalNotificationCenter.Current.Show(notification);
        }
    }
}
