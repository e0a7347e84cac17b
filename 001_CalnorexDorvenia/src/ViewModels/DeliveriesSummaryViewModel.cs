/*
 * Shows a year's delivery summary cards as expandable groups. Because MustLoadData returns true,
 * ExecuteOnYearCommand always runs TryToUpdate, which syncs that year's summaries and then
 * continues into the base flow. GetSource reads the summary cards and cultures from the local
 * database into fields. Refresh rebuilds _cache from those fields. _cache feeds the sorted
 * Deliveries collection through the pipeline set up in InitRxCollection, and IsDepositVisible is
 * recomputed after each rebuild.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Threading.Tasks;
using DynamicData;
using DynamicData.Binding;
using Calnorex.Dorvenia.Helpers.Interfaces;
using Calnorex.Dorvenia.Model.Entities;
using Calnorex.Dorvenia.Model.EntityWrappers;
using Calnorex.Dorvenia.Services.Interfaces;
using Prism.Navigation;
using PageUpX.Core.Log;
using ReactiveUI;

namespace Calnorex.Dorvenia.ViewModels
{
    public class DeliveriesSummaryViewModel : ViewModelCompanyBase
    {
        private IEnumerable<SummaryCardEntity> _deliveriesEntities;
        private IEnumerable<ReferenceEntity> _cultures;

        /// <summary>
        /// Output of the pipeline bound in InitRxCollection. Deliveries copies this reference in
        /// the constructor, so the binding must already exist by then or Deliveries stays null.
        /// </summary>
        private ReadOnlyObservableCollection<DeliverySummaryEntityWrapper> _groups;

        /// <summary>
        /// Keyed by wrapper Id, so when two cards share an Id only the last one added is kept.
        /// </summary>
        private readonly SourceCache<DeliverySummaryEntityWrapper, long> _cache = new SourceCache<DeliverySummaryEntityWrapper, long>(t => t.Id);

        private bool _isDepositVisible;

        public DeliveriesSummaryViewModel(INavigationService navigationService, IAlertDialogService alertDialogService, IDatabaseService databaseService, IPuxLogger puxLogger, ISyncService syncService, IPreferencesHelper preferencesHelper, IRequestService requestService) : base(navigationService, alertDialogService, databaseService, puxLogger, syncService, requestService, preferencesHelper)
        {
            Title = "Synthèse";
            Deliveries = _groups;

            // Starting value only; Refresh recomputes it from the cache after every rebuild.
            IsDepositVisible = Deliveries.Any(x => x.Deposit > 0);
        }

        public ReadOnlyObservableCollection<DeliverySummaryEntityWrapper> Deliveries { get; }

        public bool IsDepositVisible
        {
            get => _isDepositVisible;
            set => this.RaiseAndSetIfChanged(ref _isDepositVisible, value);
        }

        protected override async Task ExecuteOnYearCommand()
        {
            // Drops overlapping runs. The finally block clears IsBusy, so a failed load does not
            // leave the command locked.
            if (IsBusy) 
                return;
            try
            {
                IsBusy = true;
                if (await MustLoadData())
                    await TryToUpdate();
                else
                    await GetSource();
            }
            catch (Exception e)
            {
                LoggerService.Error(ex: e);
            }
            finally
            {
                IsBusy = false;
            }
        }

        protected override async Task ExecuteOnSelectedItemCommand(object obj)
        {
            if (IsBusy)
                return;
            try
            {
                // Any selection that is not a summary wrapper is ignored, and the finally block
                // still clears IsBusy.
                if (obj is not DeliverySummaryEntityWrapper item)
                    return;
                IsBusy = true;

                // Toggles expansion. AutoRefresh on IsOpen in InitRxCollection makes the pipeline
                // re-evaluate this item when the value changes.
                item.IsOpen = !item.IsOpen;
            }
            catch (Exception ex)
            {
                LoggerService.Error(ex: ex);
            }
            finally
            {
                IsBusy = false;
            }
        }

        protected override void InitRxCollection()
        {
            // Sorts ascending by Order and re-emits an item when its IsOpen changes. DisposeMany
            // disposes wrappers that leave the cache, including all of them when Refresh clears
            // it.
            _cache.Connect()
                .Sort(SortExpressionComparer<DeliverySummaryEntityWrapper>.Ascending(d => d.Order)).AutoRefresh(x => x.IsOpen)
                .Bind(out _groups)
                .DisposeMany().Subscribe();
        }

        protected override async Task<bool> MustLoadData()
        {
            // Always true, so ExecuteOnYearCommand never takes the direct GetSource branch.
            return true;
        }

        protected override async Task GetLastUpdateDate()
        {
            _updatedDate = await DatabaseService.GetSummaryDeliveriesLastUpdateDate(Year);
            await base.GetLastUpdateDate();
        }

        protected override async Task TryToUpdate()
        {
            await _syncService.LoadDeliverySummaries(Year);

            await base.TryToUpdate();
        }

        protected override async Task TryToPullToRefresh()
        {
            // Same sync as TryToUpdate, with the extra argument set to true for the
            // pull-to-refresh path.
            await _syncService.LoadDeliverySummaries(Year, true);

            await base.TryToPullToRefresh();
        }

        protected override async Task GetSource()
        {
            // Raw cards and cultures are only stored here; Refresh is where they become wrappers.
            _deliveriesEntities = await DatabaseService.GetSummaryDeliveries(Year);
            _cultures = await DatabaseService.GetCultures();

            await base.GetSource();
        }

        protected override async Task Refresh()
        {
            // Full rebuild: clearing first removes wrappers for cards the database no longer
            // returns.
            _cache.Clear();
            
            // A null or empty source leaves the cache empty. Each card is paired with the culture
            // whose ReferenceId equals its IdCulture. If there is no match, or _cultures is null,
            // the wrapper receives null.
            if (_deliveriesEntities is { } && _deliveriesEntities.Any())
                _cache.AddOrUpdate(
                    _deliveriesEntities.OrderBy(x => x.Order)
                        .Select(x => new DeliverySummaryEntityWrapper(x,
                            _cultures?.FirstOrDefault(c => c.ReferenceId == x.IdCulture))));

            // Example: deposits of 0, 0 and 12.5 give true; all zeros or an empty cache give
            // false.
            IsDepositVisible = _cache.Items.Any(x => x.Deposit > 0);

            await base.Refresh();
        }
    }
}
