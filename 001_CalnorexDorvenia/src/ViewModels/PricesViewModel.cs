/*
 * Shows price entries from the local database as groups that open and close like an accordion,
 * with only the first group open after each rebuild. The overrides give the refreshing base class
 * its last update date and entity list, and Refresh turns those entities into the grouped Prices
 * collection. Pull-to-refresh and a "Load" message sent with the text "PricesResume" both reach
 * TryToUpdate, which pulls prices through the sync service before the base update. The expand
 * command reads _groups to refill a collapsed group.
 */
using DynamicData;
using Calnorex.Dorvenia.Helpers.Interfaces;
using Calnorex.Dorvenia.Model;
using Calnorex.Dorvenia.Model.Entities;
using Calnorex.Dorvenia.Model.EntityWrappers;
using Calnorex.Dorvenia.Services.Interfaces;
using Calnorex.Dorvenia.ViewModels.Base;
using PageUpX.Core.Log;
using Prism.Commands;
using Prism.Navigation;
using ReactiveUI;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Calnorex.Dorvenia.ViewModels {
    public class PricesViewModel : ViewModelRefreshingCollectionBase {

        #region Fields
        private IEnumerable<PricesEntity>                                              _entities;
        /// <summary>
        /// Deferred query built in Refresh; each enumeration creates new Grouping and wrapper
        /// objects from _entities instead of returning the ones shown in Prices.
        /// </summary>
        private IEnumerable<Grouping<PriceGroupWrapper, PricesEntity>>                 _groups;
        private readonly SourceCache<Grouping<PriceGroupWrapper, PricesEntity>, string> _cache = new SourceCache<Grouping<PriceGroupWrapper, PricesEntity>, string>(x => x.Key.Title);
        private ReadOnlyObservableCollection<Grouping<PriceGroupWrapper, PricesEntity>> prices;
        private          bool   _isPricesExpanded;
        private          string _alert;
        private          ObservableCollection<Grouping<PriceGroupWrapper, PricesEntity>> _prices;
        #endregion

        #region Constructors
        public PricesViewModel(
            INavigationService      navigationService,
            IAlertDialogService     alertDialogService,
            IDatabaseService        databaseService,
            IPuxLogger              puxLogger,
            IRequestService         requestService,
            ISyncService            syncService,
            IPreferencesHelper      preferencesHelper) :
            base(navigationService,
                 alertDialogService,
                 databaseService,
                 puxLogger,
                 syncService,
                 preferencesHelper) {
            Title = "Mon espace";
            OnExpandCommand = new DelegateCommand<Grouping<PriceGroupWrapper, PricesEntity>>(async key => await ExecuteOnExpandCommand(key));

            // Every instance subscribes with the same string, so removing the earlier registration
            // first leaves one handler active when the view model is built again.
            MessagingCenter.Unsubscribe<string>("PricesResume", "Load");
            MessagingCenter.Subscribe<string>("PricesResume", "Load", async sender => {
                try {
                    if (sender == "PricesResume") {
                        IsBusy              = true;

                        // The update runs on the main thread and is awaited, so IsBusy stays set
                        // until it finishes and exceptions thrown in it reach the catch.
                        await Device.InvokeOnMainThreadAsync(async () => {
                            await TryToUpdate();
                        });
                    }
                } catch (Exception e) {
                    LoggerService.Error(ex: e);
                } finally {
                    IsBusy              = false;
                }
            });
        }
        #endregion

        #region Properties
        public bool IsPricesExpanded {
            get => _isPricesExpanded;
            set => this.RaiseAndSetIfChanged(ref _isPricesExpanded, value);
        }

        public string Alert {
            get => _alert;
            set => this.RaiseAndSetIfChanged(ref _alert, value);
        }
        public ObservableCollection<Grouping<PriceGroupWrapper, PricesEntity>> Prices {
            get => _prices;
            set => this.RaiseAndSetIfChanged(ref _prices, value);
        }
        #endregion


        #region Commands
        public DelegateCommand<Grouping<PriceGroupWrapper, PricesEntity>> OnExpandCommand { get; private set; }

        private async Task ExecuteOnExpandCommand(Grouping<PriceGroupWrapper, PricesEntity> group) {
            // While a refresh or another toggle runs, taps are dropped rather than queued.
            if (IsBusy) return;
            try {
                if (!IsBusy) {
                    IsBusy              = true;

                    // Because _groups is re-evaluated here, cacheGroup is a fresh group whose
                    // Key.Items still holds every entry of the group, even after the shown group
                    // was cleared; First throws when no title matches, and the catch logs it.
                    Grouping<PriceGroupWrapper, PricesEntity> cacheGroup   = _groups.First(x => x.Key.Title == group.Key.Title);

                    // Expanding refills the shown group from that full list, and collapsing
                    // empties it, so a collapsed group keeps its header but lists no rows.
                    if (group.Key.IsCollapsed) {
                        group.Key.IsCollapsed = false;
                        group.AddRange(cacheGroup.Key.Items);
                    } else {
                        group.Key.IsCollapsed = true;
                        group.Clear();
                    }
                }
            } catch (System.Exception e) {
                LoggerService.Error(ex: e);
            } finally {
                IsBusy              = false;
            }
        }
        #endregion

        #region Methods
        protected override async Task<bool> MustLoadData() => true;

        protected override async Task GetLastUpdateDate() {
            _updatedDate = await DatabaseService.GetPricesLastUpdateDate();
            await base.GetLastUpdateDate();
        }

        protected override async Task GetSource() {
            _entities   = await DatabaseService.GetPrices();
            await base.GetSource();
        }

        /// <summary>
        /// Prices are pulled through the sync service before the base update step runs.
        /// </summary>
        protected override async Task TryToUpdate() {
            await _syncService.LoadPrices();
            await base.TryToUpdate();
        }

        protected override async Task TryToPullToRefresh() {
            await TryToUpdate();
        }
        protected override async Task Refresh() {
            // An empty collection and alert are set first, so with no entities the page shows no
            // groups and no alert.
            Prices = new ObservableCollection<Grouping<PriceGroupWrapper, PricesEntity>>();
            Alert = string.Empty;

            if (_entities?.Any() == true) {
                // One entity per distinct GroupName gives each group its name and position, and
                // GetItems runs twice per group. Prices then sorts by Key.Position with Key.Title
                // as tie-break, so positions 2, 1 and 1 show the two groups at position 1 first.
                _groups = _entities.DistinctBy(x => x.GroupName)
                    .OrderBy(x => x.GroupPosition)
                    .Select(x => new Grouping<PriceGroupWrapper, PricesEntity>(
                               new PriceGroupWrapper(x.GroupName, x.GroupPosition, false, GetItems(x.GroupName)),
                               GetItems(x.GroupName)));

                Prices = new ObservableCollection<Grouping<PriceGroupWrapper, PricesEntity>>(_groups.OrderBy(x => x.Key.Position).ThenBy(x => x.Key.Title));
                // The alert text comes from the first entity in _entities order.
                Alert  = _entities.First().Alert;
                // Collapse toutes les lignes à l'exception de la première
                Prices.Skip(1).ForEach(x => {
                    x.Key.IsCollapsed = true;
                    x.Clear();
                });
            }

            await base.Refresh();
        }

        /// <summary>
        /// Returns the group's entries in Position order and, because Select is deferred, sets
        /// IsLastItem on each entry only when the caller enumerates it. The flag is true just for
        /// the entry that items.Last() returns, and that call re-runs the filter and sort for every
        /// entry. Returns null when _entities is null.
        /// </summary>
        private IEnumerable<PricesEntity> GetItems(string groupName) {
            var items = _entities?.Where(item => item.GroupName == groupName)
                                  .OrderBy(item => item.Position);
            return items?.Select(x => {
                x.IsLastItem = x == items.Last();
                return x;
            });
        }
        #endregion
    }
}
