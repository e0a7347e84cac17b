/*
 * Shows a searchable, sorted list of companies from the local database and a pop-up with one
 * company's sites and contacts. GetSource fetches companies, all of them or one folder's, and
 * Refresh loads them into a cache keyed by company id. From the cache, a DynamicData pipeline
 * filters by the search text, sorts, and binds a read-only collection on the main thread. The
 * search filter also writes a Scoring onto each matching company, and the sorter orders by that
 * score, so the filter must run before the sort. The remaining overrides plug database and sync
 * calls into the refresh cycle inherited from the base view model.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive.Linq;
using System.Threading.Tasks;
using DynamicData;
using DynamicData.Binding;
using Calnorex.Dorvenia.Helpers.Interfaces;
using Calnorex.Dorvenia.Model.EntityWrappers;
using Calnorex.Dorvenia.Services.Interfaces;
using PageUpX.Core.Log;
using Prism.Commands;
using Prism.Navigation;
using ReactiveUI;
using Xamarin.Essentials;

namespace Calnorex.Dorvenia.ViewModels
{
    public class FoldersViewModel : ViewModelRefreshingCollectionBase
    {
        #region PrivateFields

        /// <summary>
        /// Last list fetched by GetSource; Refresh copies it into the cache.
        /// </summary>
        private System.Collections.Generic.IEnumerable<CompanyEntityWrapper> _companies;
        private ReadOnlyObservableCollection<CompanyEntityWrapper> _groups;
        private string _searchText;
        #endregion PrivateFields

        #region PublicProperties

        public string SearchText
        {
            get => _searchText;
            set => this.RaiseAndSetIfChanged(ref _searchText, value);
        }

        public ReadOnlyObservableCollection<CompanyEntityWrapper> Companies { get; }
        /// <summary>
        /// Keyed by CompanyId, so adding two wrappers with the same id keeps a single entry, the
        /// later one.
        /// </summary>
        protected readonly SourceCache<CompanyEntityWrapper, long> _companiesCache = new SourceCache<CompanyEntityWrapper, long>(x => x.CompanyId);
        


        // Commands
        public DelegateCommand<CompanyEntityWrapper> OpenInfosCommand { get; private set; }
        #endregion PublicProperties



        #region Constructors

        public FoldersViewModel(
            INavigationService navigationService,
            IAlertDialogService alertDialogService,
            IDatabaseService databaseService,
            IPuxLogger puxLogger,
            ISyncService syncService,
            IPreferencesHelper preferencesHelper)
            : base(
                  navigationService,
                  alertDialogService,
                  databaseService,
                  puxLogger,
                  syncService,
                  preferencesHelper)
        {
            Title = "Mon espace";
            OpenInfosCommand = new DelegateCommand<CompanyEntityWrapper>(async (item) => await ExecuteOpenInfosCommand(item));
            // Companies copies the reference _groups holds at this moment; a later assignment to
            // _groups does not change what Companies returns.
            Companies = _groups;

        }
        #endregion Constructors



        #region Overrides

        protected override async Task InitializeAsync(INavigationParameters parameters)
        {
            await base.InitializeAsync(parameters);
        }
        #endregion Overrides



        #region Commands

        /// <summary>
        /// The IsBusy check drops taps while a previous call is still running. Contacts and sites
        /// are loaded one after the other before the dialog opens, and any error is logged rather
        /// than rethrown.
        /// </summary>
        private async Task ExecuteOpenInfosCommand(CompanyEntityWrapper item)
        {
            if (IsBusy)
                return;
            try
            {
                IsBusy = true;

                var contacts = await DatabaseService.GetCompanyContacts(item.CompanyId);
                var sites = await DatabaseService.GetCompanySites(item.CompanyId);

                // Pop Up
                await AlertDialogService.CompanyInfosAsync(item.CompanyName, sites, contacts);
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


        /// <summary>
        /// Items that are not company wrappers are ignored. A company selection passes its name,
        /// parent id and id to OnSelectFolder.
        /// </summary>
        protected override async Task ExecuteOnSelectedItemCommand(object obj)
        {
            if (IsBusy)
                return;
            try
            {
                if (!(obj is CompanyEntityWrapper item))
                    return;

                await OnSelectFolder(item.CompanyName, item.ParentId, item.CompanyId);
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
        #endregion Commands



        #region Methods
        protected override void InitRxCollection()
        {
            // Each search text change, throttled on the task pool and with repeats dropped,
            // becomes a new predicate that re-filters the whole cache.
            var searchPredicate = this
                .WhenAnyValue(x => x.SearchText)
                .Throttle(new TimeSpan(250), RxApp.TaskpoolScheduler)
                .DistinctUntilChanged()
                .Select(text => (Func<CompanyEntityWrapper, bool>)(x => SearchForText(x, text)));

            // With no search text, companies sort by name. Otherwise they sort by ascending
            // Scoring, so better matches come first. For example, with "dup", a company named
            // "Dupont" scores 1 and one whose city is "Dupuy" scores 3, so Dupont is listed first.
            var sorter = this
                .WhenAnyValue(x => x.SearchText)
                .Select(x => string.IsNullOrEmpty(x)
                    ? SortExpressionComparer<CompanyEntityWrapper>.Ascending(c => c.CompanyName)
                    : SortExpressionComparer<CompanyEntityWrapper>.Ascending(c => (IComparable)c.Scoring));

            // Attention aux performances
            if (DeviceInfo.Platform == DevicePlatform.iOS)
            {
                // Change sets are marshalled to the main thread before Bind, so the bound
                // collection is updated on the UI thread.
                _companiesCache
                    .Connect()
                    .Filter(searchPredicate)
                    .Sort(sorter, SortOptimisations.None, 100)
                    .TreatMovesAsRemoveAdd()
                    .ObserveOn(RxApp.MainThreadScheduler)
                    .Bind(out _groups, 25)
                    .Transform(x => { x.IsSelected = PreferencesHelper.SelectedCompanyId == x.CompanyId; return x.IsSelected; })
                    .DisposeMany()
                    .Subscribe();
            }
            else
            {
                // ObserveOn precedes Bind so the bound collection only changes on the UI thread.
                // Sort and Bind fall back to a full reset when a change set is larger than 100 and
                // 25 items. Transform runs after Bind and sets IsSelected on the bound objects
                // themselves, true when the id matches the stored selected company id.
                _companiesCache
                    .Connect()
                    .Filter(searchPredicate)
                    .Sort(sorter, SortOptimisations.None, 100)
                    .TreatMovesAsRemoveAdd()
                    .ObserveOn(RxApp.MainThreadScheduler)
                    .Bind(out _groups, 25)
                    .Transform(x => { x.IsSelected = PreferencesHelper.SelectedCompanyId == x.CompanyId; return x.IsSelected; })
                    .DisposeMany()
                    .Subscribe();
            }
        }

        /// <summary>
        /// Also stores the last update date; data must be loaded only when no date is recorded yet.
        /// </summary>
        protected override async Task<bool> MustLoadData()
        {
            _updatedDate = await DatabaseService.GetCompaniesLastUpdateDate();

            return !_updatedDate.HasValue;
        }


        protected override async Task GetLastUpdateDate()
        {
            _updatedDate = await DatabaseService.GetCompaniesLastUpdateDate();
            await base.GetLastUpdateDate();
        }

        /// <summary>
        /// Pulls companies through the sync service before the base update step runs.
        /// </summary>
        protected override async Task TryToUpdate()
        {
            await _syncService.LoadCompanies();
            await base.TryToUpdate();
        }

        /// <summary>
        /// Pull-to-refresh follows the same path as a regular update.
        /// </summary>
        protected override async Task TryToPullToRefresh()
        {
            await TryToUpdate();
        }

        protected override async Task GetSource()
        {
            // A selected folder id of 0 means every company; any other value limits the list to
            // that folder.
            _companies = PreferencesHelper.SelectedFolderId == 0 ? await DatabaseService.GetCompanies() : await DatabaseService.GetCompanies(PreferencesHelper.SelectedFolderId.Value);
            await base.GetSource();
        }

        protected override async Task Refresh()
        {
            // Clearing first makes companies missing from the new list disappear from the view. A
            // null or empty list leaves the cache empty.
            _companiesCache.Clear();
            if (_companies?.Any() == true)
                _companiesCache.AddOrUpdate(_companies);
            await base.Refresh();
        }

        #endregion Methods


        /// <summary>
        /// Tests the rules in priority order and stops at the first match, recording its score: 1
        /// for a client number or a company-name word prefix, down to 7 for a match in
        /// StringToSearch. Empty text matches everything and leaves Scoring untouched. Words come
        /// from splitting on single spaces.
        /// </summary>
        private bool SearchForText(CompanyEntityWrapper entity, string text)
        {
            if (string.IsNullOrEmpty(text))
                return true;

            var split = text?.Split(' ');

            if (!(split?.Length >= 1))
                return false;

            // First scoring: Company numbers
            if (ScoringAggregate(entity.ClientNumber, split))
            {
                entity.Scoring = 1;
                return true;
            }

            // Second scoring: Company names start with text.
            if (ScoringAggregateStartWith(entity.CompanyName, split))
            {
                entity.Scoring = 1;
                return true;
            }

            // Third scoring: Contacts name start with text
            if (!string.IsNullOrEmpty(entity.Contacts)
                && ScoringAggregateStartWith(entity.Contacts, split))
            {
                entity.Scoring = 2;
                return true;
            }

            // Fourth scoring: Cities name start with text
            if (!string.IsNullOrEmpty(entity.Cities)
                && ScoringAggregateStartWith(entity.Cities, split))
            {
                entity.Scoring = 3;
                return true;
            }

            // Fifth scoring: Company names contain text.
            if (ScoringAggregate(entity.CompanyName, split))
            {
                entity.Scoring = 4;
                return true;
            }

            // Sixth scoring: Contacts name contain with text
            if (!string.IsNullOrEmpty(entity.Contacts)
                && ScoringAggregate(entity.Contacts, split))
            {
                entity.Scoring = 5;
                return true;
            }

            // Seventh scoring: Cities name contain text
            if (!string.IsNullOrEmpty(entity.Cities)
                && ScoringAggregate(entity.Cities, split))
            {
                entity.Scoring = 6;
                return true;
            }

            // Eigth  scoring:Company address contain text
            if (ScoringAggregate(entity.StringToSearch, split))
            {
                entity.Scoring = 7;
                return true;
            }

            return false;
        }


        /// <summary>
        /// True only when every word appears, ignoring case, somewhere in the value; a null value
        /// counts as a match. For example, "rue paris" against "12 Rue de Paris" finds both words
        /// and returns true.
        /// </summary>
        private static bool ScoringAggregate(string entityValue, string[] split)
        {
            return split.Aggregate(true, (current, word) => current & (entityValue?.ToLower().Contains(word?.ToLower()) ?? true));
        }

        private static bool ScoringAggregateStartWith(string entityValue, string[] split)
        {
            // True only when every word begins some space-separated word of the value, ignoring
            // case; a null value counts as a match. For example, "jean du" against "Jean Dupont"
            // matches "jean" and "dupont" and returns true.
            return split.Aggregate(true, (current, word) => current & (entityValue?.ToLower().Split(' ').Any(x => x.StartsWith(word?.ToLower())) ?? true));
        }
    }
}
