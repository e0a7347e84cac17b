/*
 * Shows one harvest year's agricultural deliveries as collapsible groups, keyed either by delivery
 * date or by culture depending on FilterByDate. The overridden load hooks store the year's
 * last-update date or the delivery entities, or ask the sync service to load deliveries, and then
 * defer to the base implementation. Refresh rebuilds the grouped query, publishes every group
 * collapsed and empty, and recomputes the totals and quality headers. Selecting a group refills it
 * from a fresh enumeration of that same query, or empties it again.
 */
using DynamicData;
using Calnorex.Dorvenia.Helpers.Interfaces;
using Calnorex.Dorvenia.Model;
using Calnorex.Dorvenia.Model.CustomObjects;
using Calnorex.Dorvenia.Model.Entities;
using Calnorex.Dorvenia.Model.EntityWrappers;
using Calnorex.Dorvenia.Services.Interfaces;
using PageUpX.Core.Log;
using Prism.Navigation;
using ReactiveUI;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Calnorex.Dorvenia.ViewModels
{
    public class DeliveriesAgriPageViewModel : ViewModelCompanyBase
    {
        private IEnumerable<BaseDeliveryEntity> _deliveryEntities;
        private IEnumerable<ReferenceEntity> _cultures;
        private IEnumerable<Grouping<AgriDeliveryGroupEntityWrapper, AgriDeliveryGroupItemEntityWrapper>> _groupedEntities;
        private ReadOnlyObservableCollection<Grouping<AgriDeliveryGroupEntityWrapper, AgriDeliveryGroupItemEntityWrapper>> _groups;
        private ObservableCollection<Grouping<AgriDeliveryGroupEntityWrapper, AgriDeliveryGroupItemEntityWrapper>> _deliveries;
        private int _countOfDeliveries;
        private double _weightOfDeliveries;
        private bool _filterByDate;
        private IEnumerable<DeliveryQualityItem> _headers;
        private readonly SourceCache<Grouping<AgriDeliveryGroupEntityWrapper, AgriDeliveryGroupItemEntityWrapper>, string> _cache =
            new SourceCache<Grouping<AgriDeliveryGroupEntityWrapper, AgriDeliveryGroupItemEntityWrapper>, string>(x => x.Key.Title);

        public DeliveriesAgriPageViewModel(INavigationService navigationService,
            IAlertDialogService alertDialogService,
            IDatabaseService databaseService,
            IPuxLogger puxLogger,
            ISyncService syncService,
            IPreferencesHelper preferencesHelper,
            IRequestService requestService) :
            base(navigationService, alertDialogService, databaseService, puxLogger, syncService, requestService, preferencesHelper)
        {
            Title = "Livraisons";

            // Set before the subscription so the initial value is in place; Skip(1) drops the
            // value WhenAnyValue emits on subscribing, so only later toggles call Refresh.
            FilterByDate = true;
            this.WhenAnyValue(y => y.FilterByDate)
                    .Skip(1)
                    .Subscribe(async _ => await Refresh());
        }

        #region Lifecycle
        protected override async Task InitializeAsync(INavigationParameters parameters)
        {
            // Loaded before the base initialization because GetCultureName reads _cultures
            // whenever groups are built by culture.
            _cultures = await DatabaseService.GetCultures();
            await base.InitializeAsync(parameters);
            // Refresh leaves every group collapsed, so toggling the first group expands it; with
            // no groups, null is passed and the selected-item handler returns at its type check.
            OnSelectedItemCommand.Execute(Deliveries?.FirstOrDefault());
        }

        #endregion

        #region Properties

        public ObservableCollection<Grouping<AgriDeliveryGroupEntityWrapper, AgriDeliveryGroupItemEntityWrapper>> Deliveries
        {
            get { return _deliveries; }
            set { this.RaiseAndSetIfChanged(ref _deliveries, value); }
        }

        public int CountOfDeliveries
        {
            get { return _countOfDeliveries; }
            set
            {
                this.RaiseAndSetIfChanged(ref _countOfDeliveries, value);
            }
        }

        public double WeightOfDeliveries
        {
            get { return _weightOfDeliveries; }
            set
            {
                this.RaiseAndSetIfChanged(ref _weightOfDeliveries, value);
            }
        }

        public bool FilterByDate
        {
            get { return _filterByDate; }
            set
            {
                this.RaiseAndSetIfChanged(ref _filterByDate, value);
            }
        }

        public IEnumerable<DeliveryQualityItem> Headers
        {
            get { return _headers; }
            set { this.RaiseAndSetIfChanged(ref _headers, value); }
        }

        #endregion

        #region Command Action

        protected override async Task ExecuteOnYearCommand()
        {
            if (IsBusy)
                return;
            try
            {
                IsBusy = true;

                // Regroups locally when the cached entities already hold this year; otherwise it
                // asks the sync path to load the year.
                if (_deliveryEntities?.Any(x => x.Recolte == Year) == true)
                    await Refresh();
                else
                    await TryToUpdate();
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
            if (IsBusy || !(obj is Grouping<AgriDeliveryGroupEntityWrapper, AgriDeliveryGroupItemEntityWrapper> group))
                return;
            try
            {
                IsBusy = true;

                // _groupedEntities is a deferred LINQ query, so this re-runs GetGroup and yields a
                // new group with all its items, even though the displayed group was emptied; First
                // throws if no title matches, and that error is logged below.
                var cacheGroup = _groupedEntities.First(x => x.Key.Title == group.Key.Title);

                if (group.Key.IsCollapsed)
                {
                    group.Key.IsCollapsed = false;
                    group.AddRange(cacheGroup.Select(x => x));
                }
                else
                {
                    group.Key.IsCollapsed = true;
                    group.Clear();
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

        #endregion

        #region Protected 

        protected override async Task<bool> MustLoadData()
        {
            _updatedDate = await DatabaseService.GetDeliveriesAgriLastUpdateDate(Year);
            // Data must be loaded only when no last-update date is stored for the selected year.
            return !_updatedDate.HasValue;
        }

        protected override async Task GetLastUpdateDate()
        {
            _updatedDate = await DatabaseService.GetDeliveriesAgriLastUpdateDate(Year);
            await base.GetLastUpdateDate();
        }

        protected override async Task GetSource()
        {
            _deliveryEntities = await DatabaseService.GetDeliveriesAgri();
            await base.GetSource();
        }

        protected override async Task TryToUpdate()
        {
            await _syncService.LoadAgriDeliveries(Year, false);
            await base.TryToUpdate();
        }

        protected override async Task TryToPullToRefresh()
        {
            // Same load as TryToUpdate, except that true is passed as the second argument.
            await _syncService.LoadAgriDeliveries(Year, true);
            await base.TryToPullToRefresh();
        }

        protected override async Task Refresh()
        {
            // Reset first so the view shows an empty list when the year has no deliveries.
            Deliveries = new ObservableCollection<Grouping<AgriDeliveryGroupEntityWrapper, AgriDeliveryGroupItemEntityWrapper>>();

            _groupedEntities = _deliveryEntities
                ?.Where(x => x.Recolte == Year)
                .OrderByDescending(x => x.Date)
                .GroupBy(x => FilterByDate ? x.Date.ToString("dd/MM/yyyy") : x.CultureId.ToString())
                .Select(x => GetGroup(x));

            if (_groupedEntities?.Any() == true)
            {
                // A second enumeration of the query builds fresh groups, which are collapsed and
                // emptied here; their items are restored only when a group is expanded.
                var cache = _groupedEntities.Select(x =>
                {
                    x.Key.IsCollapsed = true;
                    x.Clear();
                    return x;
                });

                Deliveries = new ObservableCollection<Grouping<AgriDeliveryGroupEntityWrapper, AgriDeliveryGroupItemEntityWrapper>>(cache);
            }

            if (_deliveryEntities?.Any(x => x.LibelleObsQualiteEnteteList?.Any() == true) == true)
            {
                // Headers come from the first entity that has a non-empty label list; if no entity
                // has one, Headers keeps its previous value.
                var headers = _deliveryEntities.First(x => x.LibelleObsQualiteEnteteList?.Any() == true).LibelleObsQualiteEnteteList;
                var tempHeaders = new List<DeliveryQualityItem>();

                for (int i = 0; i < headers.Count(); i++)
                {
                    // Each label is wrapped with its position in the list.
                    tempHeaders.Add(new DeliveryQualityItem(headers.ToArray()[i], i, 50d));
                }

                Headers = tempHeaders;
            }

            // Re-enumerates the query and counts the entities in all groups, so groups of 3 and 2
            // entities give 5, unaffected by the collapsed display groups.
            CountOfDeliveries = _groupedEntities?.SelectMany(x => x)?.Count() ?? 0;
            // Sums the group weights, which are the sums of Quantity, so the result is the year's
            // total quantity.
            WeightOfDeliveries = _groupedEntities?.Sum(x => x.Key.Weight) ?? 0;

            await base.Refresh();
        }

        #endregion

        #region Private 

        private Grouping<AgriDeliveryGroupEntityWrapper, AgriDeliveryGroupItemEntityWrapper> GetGroup(IGrouping<string, BaseDeliveryEntity> entityGroup)
        {
            // In culture mode the title is the culture name, which is null when the id is not
            // found in _cultures or when _cultures is null.
            var title = FilterByDate ? entityGroup.Key : GetCultureName(long.Parse(entityGroup.Key));
            var weight = entityGroup.Select(x => x)?.Sum(item => item.Quantity) ?? 0;
            var totalColis = entityGroup.Select(x => x)?.Count() ?? 0;

            return new Grouping<AgriDeliveryGroupEntityWrapper, AgriDeliveryGroupItemEntityWrapper>(
                new AgriDeliveryGroupEntityWrapper(title, weight, totalColis, entityGroup.Select(x => x).First().Date),
                GetItems(entityGroup));
        }

        private IEnumerable<AgriDeliveryGroupItemEntityWrapper> GetItems(IGrouping<string, BaseDeliveryEntity> entityGroup)
        {
            // Marks only the entity matching the group's last element; the projection is lazy, so
            // Last() is evaluated again for each item.
            return entityGroup.Select(item => new AgriDeliveryGroupItemEntityWrapper(item, entityGroup.Last() == item));
        }

        private string GetCultureName(long? cultureId)
        {
            // Every call in this class passes a parsed id, so the empty-string branch applies only
            // when a caller passes null.
            return cultureId.HasValue
                ? _cultures?.FirstOrDefault(x => x.ReferenceId == cultureId.Value)?.Name
                : string.Empty;
        }

        #endregion
    }
}
