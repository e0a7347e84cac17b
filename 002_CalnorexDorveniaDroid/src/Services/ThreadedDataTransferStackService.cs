/*
 * Keeps a stored stack of outgoing HTTP requests and sends them from one background thread. A new
 * item is written to the repository and, if no send pass is running, the thread is started. While
 * online, the thread runs a send pass and then a purge on each turn, and stops once no item is
 * left to send; while offline it sleeps and retries. The busy flag, thread, repository and
 * connection helper are static, so every instance shares them. Local notifications report sent,
 * failed and purged items.
 */
using Calnorex.Dorvenia.Commons;
using Calnorex.Dorvenia.Commons.Enums;
using Calnorex.Dorvenia.Helpers;
using Calnorex.Dorvenia.Helpers.Interfaces;
using Calnorex.Dorvenia.Model.BusinessModel;
using Calnorex.Dorvenia.Model.Entities;
using Calnorex.Dorvenia.Repositories.Interfaces;
using Calnorex.Dorvenia.Services.Interfaces;
using PageUpX.Core.Log;
using Plugin.LocalNotification;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace Calnorex.Dorvenia.Droid.Services
{
    public class ThreadedDataTransferStackService : Calnorex.Dorvenia.Services.Interfaces.IDataTransferStackService
    {
        /// <summary>
        /// True only while TransferTask runs; the add method, the thread loop and CleanStack's wait
        /// all read it.
        /// </summary>
        private static bool _isBusy = false;
        /// <summary>
        /// Static and set in the constructor, so the last instance built supplies the repository
        /// for all instances.
        /// </summary>
        private static IDataTransferStackItemRepository _dataTransferStackItemRepository;
        protected IPuxLogger _loggerService;
        private static IDataConnectionHelper _dataConnectionHelper;
        private static Thread _stackThread;

        private readonly ISyncService _syncService;

        public ThreadedDataTransferStackService(IDataTransferStackItemRepository dataTransferStackItemRepository, IPuxLogger logger, IClientHandlerService clientHandlerService,
            IDeviceHelper deviceHelper, ISyncService syncService, IPreferencesHelper preferencesHelper)
        {
            _dataTransferStackItemRepository = dataTransferStackItemRepository;
            _loggerService = logger;
            // Built here rather than injected; being static, the last constructed instance's
            // helper is the one used by every send.
            _dataConnectionHelper = new DataConnectionHelper(_loggerService, clientHandlerService, deviceHelper, preferencesHelper);
            _syncService = syncService;
        }

        public async Task AddDataTransferStackItemEntity(DataTransferStackItemEntity dataTransferStackItemEntity)
        {
            try
            {
                // Up to ten insert attempts, stopping at the first one that returns true; if all
                // ten fail, nothing is launched.
                var isSuccess = false;
                _loggerService?.Info($"Tentative d'ajout d'un élément à la pile d'envoi : {dataTransferStackItemEntity.Route} {(string.IsNullOrEmpty(dataTransferStackItemEntity.Content) ? "" : dataTransferStackItemEntity.Content)}");
                for (var i = 0; i < 10; i++)
                {
                    isSuccess = await _dataTransferStackItemRepository.InsertItemAsync(dataTransferStackItemEntity)
                        .ConfigureAwait(false);

                    if (isSuccess)
                        break;
                }

                // While a pass is running the launch is skipped; the loop re-queries the stack
                // after each pass, so the new item is still picked up.
                if (isSuccess && !_isBusy)
                    await LaunchStackTransfer().ConfigureAwait(false);

            }
            catch (Exception e)
            {
                _loggerService?.Error(null, e);
            }
        }

        private async Task CleanStack()
        {
            try
            {
                while (_isBusy) ;  

                // The && binds tighter than the ||, so this selects Error items stacked longer
                // than HoursToKeepElementInStack ago, plus any item whose ErrorCount reached
                // MaxStackErrorCount whatever its state. With 24 hours, an Error item stacked 25
                // hours ago matches.
                var errorsItemsToDelete = await _dataTransferStackItemRepository.GetItemsAsync(x =>
                    x.State == DataSyncState.Error &&
                    x.StackedDate.Value.AddHours(Settings.HoursToKeepElementInStack) < DateTime.Now ||
                    x.ErrorCount >= Settings.MaxStackErrorCount).ConfigureAwait(false);
                if (errorsItemsToDelete?.Any() == true)
                {
                    foreach (var item in errorsItemsToDelete)
                    {
                        await _dataTransferStackItemRepository.DeleteItemAsync(item).ConfigureAwait(false);
                        // Each purged item reports its own failure message; the one-second pause
                        // keeps the minute-and-second notification ids of consecutive items apart.
                        await SendNotification(item.NotificationFail).ConfigureAwait(false);
                        await Task.Delay(TimeSpan.FromSeconds(1)).ConfigureAwait(false);
                    }

                    _loggerService?.Info($"Éléments en erreur purgés : {errorsItemsToDelete.Count()}");
                }

                var completedObjectsItemsToDelete = await _dataTransferStackItemRepository.GetItemsAsync(x=>
                x.State == DataSyncState.Synched).ConfigureAwait(false);
                if(completedObjectsItemsToDelete?.Any() == true)
                {
                    // Synched images stay in the stack; only other synched content types are
                    // deleted.
                    var deleteItemsSynced = completedObjectsItemsToDelete.Where(x => x.ContentType != DataSyncContentType.Image);
                    await _dataTransferStackItemRepository.DeleteItemsAsync(deleteItemsSynced).ConfigureAwait(false);
                }
                
            }
            catch(Exception e)
            {
                _loggerService?.Error(null, e);
            }
        }

        public async Task LaunchStackTransfer()
        {
            try
            {
                // A call made while the thread is alive does nothing, since the running loop will
                // reach any new item.
                if (_stackThread is null || !_stackThread.IsAlive)
                {
                    _stackThread = new Thread(LaunchStackTransferThread);
                    _stackThread.Start();
                }
            }
            catch (Exception e)
            {
                _loggerService?.Error(null, e);
            }
        }

        private async void LaunchStackTransferThread()
        {
            try
            {
                // Runs one send pass and one purge per turn while online, until the stack holds
                // nothing left to send; the next added item starts a new thread.
                while (_stackThread.IsAlive)
                {
                    if (!_isBusy)
                    {
                        if (Connectivity.NetworkAccess == NetworkAccess.Internet)
                        {
                            // Blocking waits keep the send pass finished before the purge starts,
                            // and both finished before the emptiness check.
                            TransferTask().Wait();
                            CleanStack().Wait();
                            // The loop ends when the query returns null or an empty set.
                            if (_dataTransferStackItemRepository.GetItemsToTransferAsync(true).Result?.Any() != true)
                                break;
                        }
                        else
                        {
                            _loggerService?.Info(
                                "Connexion indisponible. Nouvelle tentative dans 30 secondes.");
                            // The wait length comes from Settings, not from the logged text.
                            Thread.Sleep(TimeSpan.FromSeconds(Settings.SecondsIntervalBetweenStackRequest));
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Exceptions from the thread, including the one raised when it is aborted, are
                // logged at Debug level.
                _loggerService?.Debug(null, e);
            }
        }

        private async Task TransferTask()
        {
            try
            {
                _isBusy = true;
                // Oldest stacked items go first; for equal StackedDate, higher priority goes
                // first. A null result becomes an empty list, so the pass does nothing.
                var datasStackToTransfer = await _dataTransferStackItemRepository.GetItemsToTransferAsync(true).ConfigureAwait(false);
                var dataStackToTransferList = datasStackToTransfer?.OrderBy(x => x.StackedDate)
                    .ThenByDescending(x => x.Priority)?.ToList() ?? new List<DataTransferStackItemEntity>();

                foreach (var dataStackItemToTransfer in dataStackToTransferList)
                {
                    DataResult<string> dataResult = await _dataConnectionHelper.SendClientAsync(dataStackItemToTransfer.Route,
                        dataStackItemToTransfer.Alias,
                        dataStackItemToTransfer.HttpMethod, dataStackItemToTransfer.Content).ConfigureAwait(false);

                    // On success the server's text is shown if present, otherwise the item's own
                    // NotificationSuccess, if any.
                    if (dataResult.ApiResult == ApiResult.Success)
                    {
                        dataStackItemToTransfer.State = DataSyncState.Synched;
                        dataStackItemToTransfer.SynchedDate = DateTime.Now;
                        if (!string.IsNullOrEmpty(dataResult.Result))
                        {
                            await SendNotification(dataResult.Result);
                        }
                        else if (!string.IsNullOrEmpty(dataStackItemToTransfer.NotificationSuccess))
                        {
                            await SendNotification(dataStackItemToTransfer.NotificationSuccess);
                        }

                        // A reload of parcel references is started with an empty string argument.
                        if (dataStackItemToTransfer.NeedToSyncParcelle)
                            _syncService.LoadAgriParcelleReferences(string.Empty);
                    }
                    else if (dataResult.ApiResult == ApiResult.ResultNotFound)
                    {
                        dataStackItemToTransfer.State = DataSyncState.Synched;
                        dataStackItemToTransfer.SynchedDate = DateTime.Now;
                        if (!string.IsNullOrEmpty(dataResult.Result))
                        {
                            await SendNotification(dataResult.Result);
                        }
                    }
                    else if (dataResult.ApiResult == ApiResult.NoInternet)
                    {
                        // This ends the background thread when the network is lost. The item is
                        // not updated, and the next added item starts a new thread through
                        // LaunchStackTransfer.
                        _stackThread.Abort();
                        break;
                    }
                    else
                    {
                        // Any other result marks the item Error, drops it to Low priority and
                        // counts the failure; once ErrorCount reaches MaxStackErrorCount,
                        // CleanStack deletes it. The pause spaces out the next request.
                        dataStackItemToTransfer.State = DataSyncState.Error;
                        dataStackItemToTransfer.Priority = DataSyncRequestPriority.Low;
                        dataStackItemToTransfer.ErrorCount++;
                        await Task.Delay(TimeSpan.FromSeconds(Settings.SecondsIntervalBetweenStackRequest)).ConfigureAwait(false);
                    }

                    // Every item that reaches here is saved with its new state, date, priority or
                    // error count.
                    await _dataTransferStackItemRepository.UpdateItemAsync(dataStackItemToTransfer)
                        .ConfigureAwait(false);
                }
            }
            catch (Exception e)
            {
                _loggerService?.Error(null, e);
            }
            finally
            {
                // Runs even after an exception, so a failed pass does not leave the flag set.
                _isBusy = false;
            }
        }

        private async Task SendNotification(string message)
        {
            // The id is the current minutes and seconds as a number: at 12:34:07 "mmss" gives
            // "3407", so the id is 3407. Ids fall between 0 and 5959 and repeat every hour.
            var notification = new NotificationRequest()
            {
                NotificationId = int.Parse(DateTime.Now.ToString("mmss")),
                Title = AppInfo.Name,
                Description = message
            };

            // Shown through the local notification plugin, titled with the app name.
            await LocalNotificationCenter.Current.Show(notification);
        }
    }
}
