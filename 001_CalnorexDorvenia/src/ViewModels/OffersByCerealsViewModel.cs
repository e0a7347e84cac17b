/*
 * Shows the offer groups for one culture as a grouped list whose sections can be expanded and
 * collapsed. Navigation parameters supply the culture and the title, and GetSource loads that
 * culture's groups from the database into _groups. Refresh turns those groups into groupings in a
 * cache keyed by title, and the cache's sorted output, delivered on the main thread, is the Offers
 * collection. Expanding or collapsing a section fills or empties its items from _groups. Selecting
 * an item opens a bottom sheet when the item allows it.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive.Linq;
using System.Threading.Tasks;
using DynamicData;
using DynamicData.Binding;
using Calnorex.Dorvenia.Helpers.Interfaces;
using Calnorex.Dorvenia.Model;
using Calnorex.Dorvenia.Model.EntityWrappers;
using Calnorex.Dorvenia.Services.Interfaces;
using Calnorex.Dorvenia.ViewModels.Base;
using PageUpX.Core.Log;
using Prism.Commands;
using Prism.Navigation;
using ReactiveUI;
using Xamarin.Essentials;

namespace Calnorex.Dorvenia.ViewModels
{
    public class OffersByCerealsViewModel : ViewModelOfferCollectionBase
    {
        #region Fields

        private string _offerCulture;

        private IEnumerable<OfferGroupEntityWrapper> _groups;
        private OfferGroupItemEntityWrapper _selectedItem;
        /// <summary>
        /// Keyed by group title, so AddOrUpdate with two groups of the same title keeps only one
        /// entry, and the expand handler finds its source group by that same title.
        /// </summary>
        private readonly SourceCache<Grouping<OfferGroupEntityWrapper, 
            OfferGroupItemEntityWrapper>, string> _groupsCache =
            new SourceCache<Grouping<OfferGroupEntityWrapper, 
                OfferGroupItemEntityWrapper>, string>
                (x => x.Key.Title);
        

        #endregion

        #region Constructors

        public OffersByCerealsViewModel(INavigationService navigationService,
            IAlertDialogService alertDialogService, IDatabaseService databaseService,
            IPuxLogger puxLogger, ISyncService syncService, IRequestService requestService,
            IPreferencesHelper preferencesHelper) : base(navigationService,
            alertDialogService, databaseService, puxLogger, syncService,
            requestService, preferencesHelper)
        {
            OnExpandCommand = new DelegateCommand<Grouping<OfferGroupEntityWrapper, 
                OfferGroupItemEntityWrapper>>(async (key) =>
                await ExecuteOnExpandCommand(key));

            // The two branches differ only in the DynamicData reset threshold: a change set larger
            // than it (25 on iOS, 100 elsewhere) resets the bound collection instead of applying
            // item-by-item changes.
            if (DeviceInfo.Platform == DevicePlatform.iOS)
            {
                _groupsCache.Connect()
                    .Sort(SortExpressionComparer<Grouping<OfferGroupEntityWrapper, 
                        OfferGroupItemEntityWrapper>>.Ascending(x => x.Key.Position))
                    .ObserveOn(RxApp.MainThreadScheduler)
                    .Bind(out var offers, 25).Subscribe();

                Offers = offers;
            }
            else
            {
                _groupsCache.Connect()
                    .Sort(SortExpressionComparer<Grouping<OfferGroupEntityWrapper, 
                        OfferGroupItemEntityWrapper>>.Ascending(x => x.Key.Position))
                    .ObserveOn(RxApp.MainThreadScheduler)
                    .Bind(out var offers, 100).Subscribe();

                Offers = offers;
            }
        }

        #endregion

        #region Methods

        protected override async Task InitializeAsync(INavigationParameters parameters)
        {
            _offerCulture = parameters.GetValue<string>("item");
            Title = parameters.GetValue<string>("title");
            
            // The culture must be set before the base initialization, which is expected to reach
            // GetSource.
            await base.InitializeAsync(parameters);

            // Toggles the first section. With no sections, null is passed, and the exception this
            // causes is caught and logged inside the handler.
            OnExpandCommand.Execute(Offers?.FirstOrDefault());
        }

        public override void OnAppearing()
        {
           SubTitle = PreferencesHelper.SelectedCompanyName;
        }

        private async Task ExecuteOnExpandCommand(
            Grouping<OfferGroupEntityWrapper, OfferGroupItemEntityWrapper> group)
        {
            // Taps that arrive while a toggle or another busy operation is running are ignored.
            if (IsBusy) return;
            try
            {
                IsBusy = true;

                // First throws when no loaded group has this title. The catch below logs that
                // case.
                var cacheGroup = _groups.First(x => x.Title == group.Key.Title);

                // A collapsed section is filled with every item of its loaded group. An expanded
                // one is emptied, but the section itself stays in Offers.
                if (group.Key.IsCollapsed)
                {
                    group.Key.IsCollapsed = false;
                    group.AddRange(cacheGroup.Items);
                }
                else
                {
                    group.Key.IsCollapsed = true;
                    group.Clear();
                }
            }
            catch (Exception e)
            {
                LoggerService.Error(info: null, ex: e);
            }
            finally
            {
                IsBusy = false;
            }
        }

        protected override async Task ExecuteOnSelectedItemCommand(object obj)
        {
            try
            {
                if (obj is not OfferGroupItemEntityWrapper item) return;

                if (item is { IsBottomSheetAvailable: true })
                    await CallBottomSheet(item, true);
            }
            catch (Exception e)
            {
                LoggerService.Error(info: null, ex: e);
            }
            finally
            {
                // Clears IsBusy on every path, including the early return for a non-item argument.
                IsBusy = false;
            }
        }

        protected override async Task<bool> MustLoadData() { return false; }

        protected override async Task GetSource()
        {
            // Loads before the base call so that _groups holds the current culture's data when the
            // base logic continues.
            _groups = await DatabaseService.GetOffergroups(_offerCulture);

            await base.GetSource();
        }

        protected override async Task Refresh()
        {
            // Emptying the cache first drops groups that are no longer in _groups, because
            // AddOrUpdate alone would leave them in place.
            _groupsCache.Clear();

            if (_groups != null && _groups.Any())
            {
                // Collapsed groups start with no items (Take(0)), and expanded groups list their
                // items in ascending Position order. The groups themselves are ordered by the
                // Position sort on the cache.
                var group = _groups.Select(x => new Grouping<OfferGroupEntityWrapper, 
                    OfferGroupItemEntityWrapper>(x, x.IsCollapsed
                        ? x.Items?.Take(0)
                        : x.Items?.OrderBy(item => item.Position)));

                _groupsCache.AddOrUpdate(group);
            }

            await base.Refresh();
        }
        #endregion

        #region Properties

        public OfferGroupItemEntityWrapper SelectedItem
        {
            get => _selectedItem;
            set => this.RaiseAndSetIfChanged(ref _selectedItem, value);
        }

        public ReadOnlyObservableCollection<Grouping<OfferGroupEntityWrapper, 
            OfferGroupItemEntityWrapper>> Offers { get; }

        public DelegateCommand<Grouping<OfferGroupEntityWrapper, 
            OfferGroupItemEntityWrapper>> OnExpandCommand { get; private set; }
        #endregion
    }
}
