/*
 * Lists deliveries joined with their companies, newest first, together with a row of
 * quality-observation column headers. MustLoadData reads the stored last-update date and asks for
 * a load only when none exists. GetSource reads companies and deliveries from the database into
 * fields. Refresh turns them into wrappers in _deliveryModels and builds Headers, while the
 * pipeline from InitRxCollection keeps DeliveryList sorted by date. Selecting an item passes its
 * label, ParentId and CompanyId to OnSelectFolder.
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
using Calnorex.Dorvenia.Model.CustomObjects;
using Calnorex.Dorvenia.Model.Entities;
using Calnorex.Dorvenia.Model.EntityWrappers;
using Calnorex.Dorvenia.Services.Interfaces;
using Prism.Navigation;
using PageUpX.Core.Log;
using ReactiveUI;

namespace Calnorex.Dorvenia.ViewModels
{
    public class DeliveriesTCPageViewModel : ViewModelRefreshingCollectionBase
    {
        private IEnumerable<CompanyEntityWrapper> _companies;
        private IEnumerable<BaseDeliveryEntity> _deliveryEntities;

        private ReadOnlyObservableCollection<DeliveryEntityWrapper> _groups;

        private IEnumerable<DeliveryQualityItem> _headers;

        /// <summary>
        /// Keyed by wrapper Id; adding a wrapper whose Id is already present replaces the earlier
        /// one.
        /// </summary>
        private readonly SourceCache<DeliveryEntityWrapper, long> _deliveryModels = new SourceCache<DeliveryEntityWrapper, long>(t => t.Id);

        public DeliveriesTCPageViewModel(INavigationService navigationService, IAlertDialogService alertDialogService, IDatabaseService databaseService, IPuxLogger puxLogger, ISyncService syncService, IPreferencesHelper preferencesHelper) : base(navigationService, alertDialogService, databaseService, puxLogger, syncService, preferencesHelper)
        {
            Title = "Livraisons";
            // Takes the reference bound by InitRxCollection, which must already exist at this
            // point for DeliveryList to be non-null.
            DeliveryList = _groups;
        }

        public ReadOnlyObservableCollection<DeliveryEntityWrapper> DeliveryList { get; }

        public IEnumerable<DeliveryQualityItem> Headers
        {
            get => _headers;
            set => this.RaiseAndSetIfChanged(ref _headers, value);
        }

        protected override async Task ExecuteOnSelectedItemCommand(object obj)
        {
            if (IsBusy)
                return;
            try
            {
                // Selections that are not delivery wrappers are ignored.
                if (obj is not DeliveryEntityWrapper item)
                    return;

                // Exceptions raised while handling the folder are logged here instead of
                // propagating to the command.
                await OnSelectFolder(item.FirstRowFirstLabel, item.ParentId, item.CompanyId);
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

        protected override void InitRxCollection()
        {
            // Descending by Date so the newest delivery comes first. DisposeMany disposes wrappers
            // removed when Refresh clears the cache.
            _deliveryModels.Connect()
                .Sort(SortExpressionComparer<DeliveryEntityWrapper>.Descending(d => d.Date))
                .Bind(out _groups)
                .DisposeMany().Subscribe();
        }

        protected override async Task<bool> MustLoadData()
        {
            // Also stores the date in _updatedDate for later use. Example: no stored date (null)
            // returns true, meaning a load is required; any stored date returns false.
            _updatedDate = await DatabaseService.GetDeliveriesTCLastUpdateDate();

            return !_updatedDate.HasValue;
        }

        protected override async Task GetLastUpdateDate()
        {
            _updatedDate = await DatabaseService.GetDeliveriesTCLastUpdateDate();
            await base.GetLastUpdateDate();
        }

        protected override async Task GetSource()
        {
            _companies = await DatabaseService.GetCompanies();
            _deliveryEntities = await DatabaseService.GetDeliveriesTC();

            await base.GetSource();
        }

        protected override async Task TryToUpdate()
        {
            await _syncService.LoadDeliveriesTC();

            await base.TryToUpdate();
        }

        protected override async Task TryToPullToRefresh()
        {
            await _syncService.LoadDeliveriesTC(true);

            await base.TryToPullToRefresh();
        }

        protected override async Task Refresh()
        {
            // Rebuilt from scratch each time so deliveries no longer in the database disappear
            // from the list.
            _deliveryModels.Clear();

            if (_deliveryEntities is { } && _deliveryEntities.Any())
            {
                // Inner join on CompanyId. A delivery with no matching company produces no
                // wrapper, and a delivery matching two company entries produces two wrappers.
                var wrappers = _deliveryEntities.Join(_companies, delivery => delivery.CompanyId,
                    company => company.CompanyId,
                    (delivery, company) => new DeliveryEntityWrapper(delivery, company));

                _deliveryModels.AddOrUpdate(wrappers);
            }

            // Headers come from the first delivery with a non-empty LibelleObsQualiteEnteteList.
            // If no delivery has one, Headers keeps its previous value.
            if (_deliveryEntities is { } && _deliveryEntities.Any(x => x.LibelleObsQualiteEnteteList is { } && x.LibelleObsQualiteEnteteList.Any()))
            {
                var headers = _deliveryEntities.First(x => x.LibelleObsQualiteEnteteList is { } && x.LibelleObsQualiteEnteteList.Any()).LibelleObsQualiteEnteteList;
                var tempHeaders = new List<DeliveryQualityItem>();

                for (var i = 0; i < headers.Count(); i++)
                {
                    // Each label gets its position as index plus a fixed 50; for example, three
                    // labels get indexes 0, 1 and 2.
                    tempHeaders.Add(new DeliveryQualityItem(headers.ToArray()[i], i, 50));
                }

                // Assigning a new list raises property-change notification through
                // RaiseAndSetIfChanged.
                Headers = tempHeaders;
            }

            await base.Refresh();
        }
    }
}
