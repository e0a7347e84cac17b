/*
 * Shows a year's forward operations as collapsible groups, one per culture. Data comes from the
 * local database through GetSource, or through the sync service (TryToUpdate) when nothing is
 * stored for the year. Refresh then builds the grouped query into _groupedEntities and publishes
 * the groups in Operations, all collapsed and empty. Expanding a group refills it from a fresh
 * enumeration of _groupedEntities, and toggling IsOperationExpanded re-runs Refresh to switch
 * between PO-only and all operations. Each command ignores calls made while IsBusy is set.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive.Linq;
using System.Threading.Tasks;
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

namespace Calnorex.Dorvenia.ViewModels
{
    public class OperationViewModel : ViewModelOfferCollectionBase
    {
        /// <summary>
        /// Operations for the current Year, read from the database in GetSource; every Refresh
        /// builds its groups from this sequence.
        /// </summary>
        private IEnumerable<OperationEntity> _operationEntities;
        private OperationsEntity _operationsEntity;
        /// <summary>
        /// Deferred LINQ query, not a materialized list: each enumeration re-runs GroupBy and
        /// GetGroup, producing new grouping objects with their items.
        /// </summary>
        private IEnumerable<Grouping<OperationGroupEntityWrapper, OperationGroupItemEntityWrapper>> _groupedEntities;
        private IEnumerable<ReferenceEntity> _cultures;
        private bool _isOperationExpanded;
        private string _switchLabel;
        private OperationGroupItemEntityWrapper SelectedItem;
        private OperationHeaderEntityWrapper _operationHeader;
        private ObservableCollection<Grouping<OperationGroupEntityWrapper, OperationGroupItemEntityWrapper>> _operations;
        public OperationViewModel(INavigationService navigationService, IAlertDialogService alertDialogService,
            IDatabaseService databaseService, IPuxLogger puxLogger, ISyncService syncService, IRequestService requestService, IPreferencesHelper preferencesHelper) : base(navigationService, alertDialogService, databaseService, puxLogger, syncService, requestService, preferencesHelper)
        {
            Title = "Opérations à terme";
            ExpandAllOperationCommand = new DelegateCommand(async () =>  await ExecuteAllCommand());
            ManageOperationCommand = new DelegateCommand<OperationGroupItemEntityWrapper>(async key => await ExecuteOnManageOperationCommand(key));
            // Skip(1) drops the value WhenAnyValue emits on subscription, so building the view
            // model does not trigger a Refresh; only later changes to the toggle do.
            this.WhenAnyValue(x => x.IsOperationExpanded)
                .Skip(1)
                .InvokeCommand(ExpandAllOperationCommand);
            SwitchLabel = "Voir tout";
        }

        protected override async Task InitializeAsync(INavigationParameters parameters)
        {
            // Loaded before base initialization because Refresh returns early while _cultures is
            // null, leaving Operations empty.
            _cultures = await DatabaseService.GetCultures();
            await base.InitializeAsync(parameters);
            // Passes the first group, or null when there is none, so the list opens with its first
            // group handled as a selection.
            OnSelectedItemCommand.Execute(Operations?.FirstOrDefault());
        }
		

        public bool IsOperationExpanded
        {
            get => _isOperationExpanded;
            set
            {
                this.RaiseAndSetIfChanged(ref _isOperationExpanded, value);
                // The label names the action the toggle offers next: "Voir tout" while only PO
                // operations are shown.
                SwitchLabel = !_isOperationExpanded ? "Voir tout" : "Masquer les PO";
            }
        } 

        public string SwitchLabel
        {
            get => _switchLabel;
            set => this.RaiseAndSetIfChanged(ref _switchLabel, value);
        }

        public Model.EntityWrappers.OperationGroupItemEntityWrapper _selectedItem
        {
            get => SelectedItem;
            set => this.RaiseAndSetIfChanged(ref SelectedItem, value);
        }

        public OperationHeaderEntityWrapper OperationHeader
        {
            get => _operationHeader;
            set => this.RaiseAndSetIfChanged(ref _operationHeader, value);
        }
        public ObservableCollection<Grouping<OperationGroupEntityWrapper, OperationGroupItemEntityWrapper>> Operations
        {
            get => _operations;
            set => this.RaiseAndSetIfChanged(ref _operations, value);
        }
        protected override async Task ExecuteOnYearCommand()
        {
            if (IsBusy) return;
            try
            {
                IsBusy = true;
                // MustLoadData is true when the database holds no operations for Year, so the data
                // is synced first instead of read locally.
                if(await MustLoadData())
                    await TryToUpdate();  
                else 
                    await GetSource();
            }
            catch (Exception e)
            {
                LoggerService.Error(null,e);
            }
            finally
            {
                IsBusy = false;   
            }
            
        }

        #region Commands
        public DelegateCommand ExpandAllOperationCommand { get; private set; }
        private async Task ExecuteAllCommand()
        {
            if (IsBusy) return;
            try
            {
                IsBusy = true;
                await Refresh();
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
        public DelegateCommand<OperationGroupItemEntityWrapper> ManageOperationCommand { get; private set; }
        private async Task ExecuteOnManageOperationCommand(OperationGroupItemEntityWrapper wrapper)
        {
            if (IsBusy) return;
            try
            {
                IsBusy = true;
                // Returning inside the try still runs the finally block, so IsBusy is cleared.
                if (wrapper == null) return;
                // The operation is looked up by OperationId, while the bottom sheet receives the
                // separate CalnorexOperationId.
                var item = await DatabaseService.GetOperationToOfferWrapper(wrapper.OperationId);
                await CallBottomSheet(item, false, wrapper.CalnorexOperationId);
            }
            catch (Exception ex)
            {
                LoggerService.Error(null,ex);
            }
            finally
            {
                IsBusy = false;   
            }
        }

        protected override async Task ExecuteOnSelectedItemCommand(object obj)
        {
            if (IsBusy) return;
            try
            {
                // Only a grouping toggles; any other argument does nothing, and IsBusy is set only
                // in this branch.
                if (obj is Grouping<OperationGroupEntityWrapper, OperationGroupItemEntityWrapper> group)
                {
                    IsBusy = true;
                    // Because _groupedEntities is deferred, this match is a freshly built group
                    // still holding its items, unlike the emptied groups in Operations. First
                    // throws when no title matches; the exception is caught and logged below.
                    var cacheGroup = _groupedEntities.First(x => x.Key.Title == group.Key.Title);
                    if (group.Key.IsCollapsed)
                    {
                        group.Key.IsCollapsed = false;
                        // Copies the fresh group's items into the displayed group, which stays the
                        // same object bound to the list.
                        group.AddRange(cacheGroup.Select(x => x));
                    }
                    else
                    {
                        group.Key.IsCollapsed = true;
                        group.Clear();
                    }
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
        #region Private methods

        protected override async Task GetLastUpdateDate()
        {
            // Keyed by Year, like the operation data itself.
            _updatedDate = await DatabaseService.GetOperationsLastUpdateDate(Year); // GET from db
            await base.GetLastUpdateDate();
        }
        protected override async Task<bool> MustLoadData()
        {
            return !(await DatabaseService.IsOperationAvailable(Year));
        }

        protected override async Task GetSource()
        {
            _operationsEntity = await DatabaseService.GetOperations();
            // When no operations entity is stored, the previous OperationHeader is kept.
            if(_operationsEntity!=null)
            {
                OperationHeader = new OperationHeaderEntityWrapper(_operationsEntity);
            }
            _operationEntities = await DatabaseService.GetOperationEntities(Year); // GET from db
            await  base.GetSource();
        }

        protected override async Task Refresh()
        {
            // Reset first, so the page shows an empty list, not stale groups, when the early
            // return below is taken.
            Operations = new ObservableCollection<Grouping<OperationGroupEntityWrapper, OperationGroupItemEntityWrapper>>();
            if (_cultures == null || _operationEntities == null) return;
            // Expanded shows all operations; otherwise only those with IsPo. For example, entities
            // with IdCulture 3, 3 and 5 give two groups holding 2 and 1 items, ordered by culture
            // Position, then Title.
            if (IsOperationExpanded)
            {
                _groupedEntities = _operationEntities
                    .GroupBy(x => x.IdCulture)
                    .Select(x => GetGroup(x, GetCulture(x.Key)))
                    .OrderBy(x => x.Key.Position)
                    .ThenBy(x => x.Key.Title);
            }
            else
            {
                _groupedEntities = _operationEntities
                    .Where(x => x.IsPo)
                    .GroupBy(x => x.IdCulture)
                    .Select(x => GetGroup(x, GetCulture(x.Key)))
                    .OrderBy(x => x.Key.Position)
                    .ThenBy(x => x.Key.Title);
            }

            // Any() enumerates the query once; building the cache below enumerates it again and
            // creates separate grouping objects.
            if (_groupedEntities?.Any() == true)
            {
                // Every published group starts collapsed and emptied. Its item count stays in the
                // header from GetGroup, and its items return on expansion.
                var cache = _groupedEntities.Select(x=>
                {
                    x.Key.IsCollapsed = true;
                    x.Clear();
                    return x;
                });
                Operations = new ObservableCollection<Grouping<OperationGroupEntityWrapper, OperationGroupItemEntityWrapper>>(cache);
            }
            await base.Refresh();
        }

        protected override async Task TryToUpdate()
        {
            // Writes the year's operations through the sync service before the base flow
            // continues.
            await _syncService.LoadOperations(Year);
            await base.TryToUpdate();
        }

        protected override async Task TryToPullToRefresh()
        {
            await _syncService.LoadOperations(Year, isPullToRefresh: true); // Sync info to db then push to page
            await base.TryToPullToRefresh();
        }

        private Grouping<OperationGroupEntityWrapper, OperationGroupItemEntityWrapper> GetGroup(IGrouping<long, OperationEntity> entityGroup, ReferenceEntity culture)
        {
            // When the culture id matches no reference, the header gets a null title and position
            // 0, so such groups sort by position 0.
            return new Grouping<OperationGroupEntityWrapper, OperationGroupItemEntityWrapper>(new OperationGroupEntityWrapper(culture?.Name, entityGroup.Count(), culture?.Position ?? 0), GetItems(entityGroup));
        }

        private IEnumerable<OperationGroupItemEntityWrapper> GetItems(IGrouping<long, OperationEntity> entityGroup)
        {
            return entityGroup.Select(item => new OperationGroupItemEntityWrapper(item));
        }

        /// <summary>
        /// Linear search over _cultures; returns null when no ReferenceId matches.
        /// </summary>
        private ReferenceEntity GetCulture(long cultureId)
        {
            return _cultures.FirstOrDefault(x => x.ReferenceId == cultureId);
        }
        #endregion
    }
}
