/*
 * Lists a year's offers grouped by culture and opens the offers of a tapped culture. GetSource
 * reads offers of every year from the local database and derives the direction switch and message
 * for Year. Refresh then refills a cache keyed by culture, filtered by Year and, when the switch
 * is visible, by buy or sell direction. InitRxCollection binds the cache to the sorted Cultures
 * collection. A "OffersRefresh" message, a year change or a pull-to-refresh runs the sync service
 * for Year before the base update logic.
 */
using Calnorex.Dorvenia.Commons.Enums;
using Calnorex.Dorvenia.Helpers.Interfaces;
using Calnorex.Dorvenia.Model.EntityWrappers;
using Calnorex.Dorvenia.Services.Interfaces;
using Microsoft.AppCenter.Analytics;
using Prism.Navigation;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using DynamicData;
using DynamicData.Binding;
using Calnorex.Dorvenia.Model;
using ReactiveUI;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Calnorex.Dorvenia.ViewModels
{
    public class OffersViewModel : ViewModelCompanyBase
    {
        public OffersViewModel(
            INavigationService navigationService,
            IAlertDialogService alertDialogService,
            IDatabaseService databaseService,
            PageUpX.Core.Log.IPuxLogger puxLogger,
            ISyncService syncService,
            IPreferencesHelper preferencesHelper,
            IRequestService requestService) : base(navigationService, alertDialogService, databaseService, puxLogger, syncService, requestService, preferencesHelper)
        {
            Title = "Mon espace";
            IsDirectionVisible = false;

            // Cultures keeps the reference held in _groups at this point, and only Bind in
            // InitRxCollection sets _groups, so that call must already have run for Cultures to be
            // non-null.
            Cultures = _groups;

            // Unsubscribing first keeps a newly created view model from adding a second handler
            // under the same message and subscriber key.
            MessagingCenter.Unsubscribe<string>("OffersRefresh", "Load");
            MessagingCenter.Subscribe<string>("OffersRefresh", "Load", async sender =>
            {
                try
                {
                    // IsBusy is cleared in finally even when the sync throws.
                    if (sender == "OffersRefresh")
                    {
                        IsBusy = true;
                        await TryToUpdate();
                    }
                }
                catch (Exception e)
                {
                    LoggerService.Error(null, e);
                }
                finally
                {
                    IsBusy = false;
                }
            });
        }

        private IEnumerable<OfferCultureEntityWrapper> _offerWrappers;
        /// <summary>
        /// Keyed by CultureId, so when several wrappers share a culture, only the last one added
        /// stays in the cache.
        /// </summary>
        private readonly SourceCache<OfferCultureEntityWrapper, long> _cache = new SourceCache<OfferCultureEntityWrapper, long>(x => x.CultureId);
        private ReadOnlyObservableCollection<OfferCultureEntityWrapper> _groups;
        private bool _isDirectionVisible;
        private string _offerMessage;

        public override void OnAppearing()
        {
        }

        public bool IsDirectionVisible
        {
            get => _isDirectionVisible;
            set => this.RaiseAndSetIfChanged(ref _isDirectionVisible, value);
        }

        public string OfferMessage
        {
            get => _offerMessage;
            set => this.RaiseAndSetIfChanged(ref _offerMessage, value);
        }

        public ReadOnlyObservableCollection<OfferCultureEntityWrapper> Cultures { get; }

        protected override async Task ExecuteOnYearCommand()
        {
            if (IsBusy)
                return;
            try
            {
                IsBusy = true;

                // Offers already held for Year only need the direction, message and cache
                // recomputed; otherwise, for example when switching to a year with no loaded
                // wrappers, TryToUpdate runs a sync.
                if (_offerWrappers?.Any(x => x.HarvestYear == Year) == true)
                {
                    SetYearDirectionAndMessage();
                    await Refresh();
                }
                else
                {
                    await TryToUpdate();
                }
            }
            catch (Exception e)
            {
                LoggerService.Error(null, e);
            }
            finally
            {
                IsBusy = false;
            }
        }

        protected override async Task ExecuteOnSelectedItemCommand(object obj)
        {
            // The as-cast inside the condition both filters the type and assigns item.
            OfferCultureEntityWrapper item = null;
            // Skips taps while busy and anything that is not an offer wrapper.
            if (IsBusy || obj == null || (item = obj as OfferCultureEntityWrapper) == null)
                return;
            try
            {
                var navParams = new NavigationParameters
                {
                    {"item", item.OfferId},
                    {"title", $"{item.Title} {Year}"}
                };

                await NavigationService.NavigateAsync("OffersByCerealsPage", navParams);
            }
            catch (Exception e)
            {
                LoggerService.Error(null, e);
            }
            finally
            {
                // This method never sets IsBusy, yet it still clears it on exit.
                IsBusy = false;
            }
        }

        protected override void InitRxCollection()
        {
            // Bind rebuilds _groups on every cache change, sorted by Position and then by Title
            // for equal positions; Subscribe activates the pipeline.
            _cache.Connect()
                  .Sort(SortExpressionComparer<OfferCultureEntityWrapper>.Ascending(x => x.Position).ThenBy(x => x.Title))
                  .Bind(out _groups)
                  .Subscribe();
        }

        protected override async Task<bool> MustLoadData()
        {
            _updatedDate = await DatabaseService.GetOffersLastUpdateDate(Year);

            // Data must be loaded only when no update date is stored for Year, and the date read
            // here stays in _updatedDate.
            return !_updatedDate.HasValue;
        }

        protected override async Task GetLastUpdateDate()
        {
            _updatedDate = await DatabaseService.GetOffersLastUpdateDate(Year);

            await base.GetLastUpdateDate();
        }

        protected override async Task TryToUpdate()
        {
            // Passes false here and true in TryToPullToRefresh for the same year.
            await _syncService.LoadOffers(Year, false);

            await base.TryToUpdate();
        }

        protected override async Task TryToPullToRefresh()
        {
            await _syncService.LoadOffers(Year, true);

            await base.TryToPullToRefresh();
        }

        protected override async Task GetSource()
        {
            // GetOffers takes no year, so filtering by Year happens later in
            // SetYearDirectionAndMessage and Refresh.
            _offerWrappers = await DatabaseService.GetOffers();
            SetYearDirectionAndMessage();

            await base.GetSource();
        }

        private void SetYearDirectionAndMessage()
        {
            // The first wrapper of Year decides the settings; with none, the switch is hidden and
            // the message becomes null.
            var yearOffer = _offerWrappers?.FirstOrDefault(x => x.HarvestYear == Year);
            IsDirectionVisible = yearOffer?.IsOfferDirectionVisible ?? false;
            OfferMessage = yearOffer?.OfferMessage;
        }

        protected override async Task Refresh()
        {
            // Clearing first removes cultures left from the previous year or direction, so an
            // empty match leaves the list empty.
            _cache.Clear();

            if (IsDirectionVisible)
            {
                // The direction is Buy when IsBuy is set, Sell otherwise. The filter applies only
                // when the direction switch is visible; otherwise every offer of the year is shown.
                if (_offerWrappers?.Any(x => x.HarvestYear == Year && x.OfferDirection == (IsBuy ? OfferDirection.Buy : OfferDirection.Sell)) == true)
                    _cache.AddOrUpdate(_offerWrappers.Where(x => x.HarvestYear == Year && x.OfferDirection == (IsBuy ? OfferDirection.Buy : OfferDirection.Sell)));
            }
            else
            {
                if (_offerWrappers?.Any(x => x.HarvestYear == Year) == true)
                    _cache.AddOrUpdate(_offerWrappers.Where(x => x.HarvestYear == Year));
            }

            await base.Refresh();
        }

    }
}
