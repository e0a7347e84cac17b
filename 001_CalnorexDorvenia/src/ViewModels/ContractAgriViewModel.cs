/*
 * Shows the contracts of the selected year as collapsible groups, one per culture, filtered by
 * harvest year and by buy or sell direction. GetSource reads from the database both the contracts
 * and the ids that support a bottom sheet. Refresh groups them into _groupedEntities and publishes
 * collapsed, emptied groups in Contracts, and ExecuteOnSelectedItemCommand refills or empties a
 * group when it is tapped. A ContractId navigation parameter makes InitializeAsync sync, then
 * expand that contract's group and open its bottom sheet. IsBusy is the shared guard: most
 * commands return at once while it is set.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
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
    public class ContractAgriViewModel : ViewModelOfferCollectionBase
    {
        private IEnumerable<string> _contractIdsWithBottomSheetAvailable;
        private IEnumerable<ContractEntity> _contractEntities;
        /// <summary>
        /// A deferred LINQ query, not a list: every enumeration reruns the filter and grouping over
        /// _contractEntities with the current Year and IsBuy, and builds new Grouping objects
        /// through GetGroup.
        /// </summary>
        private IEnumerable<Grouping<AgriContractGroupEntityWrapper, AgriContractGroupItemEntityWrapper>> _groupedEntities;
        private IEnumerable<ReferenceEntity> _cultures;
        /// <summary>
        /// Id from the ContractId navigation parameter; emptied once LoadContractFromTc has handled
        /// it.
        /// </summary>
        private string _selectedContractId;

        private AgriContractGroupItemEntityWrapper _selectedItem;
        private ObservableCollection<Grouping<AgriContractGroupEntityWrapper, AgriContractGroupItemEntityWrapper>> _contracts;
        private bool _displayDirection;

        public ContractAgriViewModel(INavigationService navigationService, IAlertDialogService alertDialogService, IDatabaseService databaseService, IPuxLogger puxLogger, ISyncService syncService, IRequestService requestService, IPreferencesHelper preferencesHelper) :
            base(navigationService, alertDialogService, databaseService, puxLogger, syncService, requestService, preferencesHelper)
        {
            Title = "Liste des contrats";
            ManageContractCommand = new DelegateCommand<AgriContractGroupItemEntityWrapper>(async (key) => await ExecuteManageContractCommand(key));
        }

        protected override async Task OnNavigatedToAsync(INavigationParameters parameters)
        {
            try
            {
                // Only a non-empty value replaces the stored id, so a navigation without the
                // parameter keeps an id still pending.
                if (!string.IsNullOrEmpty(parameters.GetValue<string>("ContractId")))
                    _selectedContractId = parameters.GetValue<string>("ContractId");
                await base.OnNavigatedToAsync(parameters);
            }
            catch (Exception e)
            {
                LoggerService.Error(ex: e);
            }
        }

        protected override async Task InitializeAsync(INavigationParameters parameters)
        {
            // Busy from the start, so the page's appearing does not read the list beside this load.
            // Cultures are loaded before anything else because Refresh returns early while they
            // are null, and GetCulture relies on them.
            IsBusy = true;
            _cultures = await DatabaseService.GetCultures();
            try
            {
                if (!string.IsNullOrEmpty(_selectedContractId))
                {
                    // LoadContractFromTc reads _groupedEntities and Contracts, which only Refresh
                    // fills, so it finds no group if they are still empty at this point.
                    await TryToUpdate();
                    await LoadContractFromTc();
                }
                else
                    await base.InitializeAsync(parameters);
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

        public AgriContractGroupItemEntityWrapper SelectedItem
        {
            get => _selectedItem;
            set => this.RaiseAndSetIfChanged(ref _selectedItem, value);
        }

        public ObservableCollection<Grouping<AgriContractGroupEntityWrapper, AgriContractGroupItemEntityWrapper>> Contracts
        {
            get => _contracts;
            set => this.RaiseAndSetIfChanged(ref _contracts, value);
        }

        public bool DisplayDirection
        {
            get => _displayDirection;
            set => this.RaiseAndSetIfChanged(ref _displayDirection, value);
        }

        protected override async Task ExecuteOnYearCommand()
        {
            if (IsBusy) return;
            try
            {
                IsBusy = true;
                // MustLoadData is true when the database has no contracts for Year; then a sync is
                // run, otherwise the local rows are read again.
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

        public DelegateCommand<AgriContractGroupItemEntityWrapper> ManageContractCommand { get; private set; }

        private async Task ExecuteManageContractCommand(AgriContractGroupItemEntityWrapper wrapper)
        {
            if (IsBusy) return;
            try
            {
                IsBusy = true;
                // A null wrapper returns inside the try, so the finally still clears IsBusy.
                if (wrapper is null) return;
                // Items whose contract id was not in the bottom-sheet list do nothing.
                if (wrapper.IsBottomSheetAvailable)
                {
                    var item = await DatabaseService.GetContractToOfferWrapper(wrapper.ContractId);
                    await CallBottomSheet(item, false, wrapper.CalnorexContractId);
                }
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

        protected override async Task ExecuteOnSelectedItemCommand(object obj)
        {
            if (IsBusy) return;
            try
            {
                if (!(obj is Grouping<AgriContractGroupEntityWrapper, AgriContractGroupItemEntityWrapper> group))
                    return;

                IsBusy = true;
                // Rerunning the deferred query yields new groups whose items were never cleared,
                // so cacheGroup holds the full contract list of the tapped group even though the
                // displayed copy is empty. Groups are matched by Title; First throws when none
                // matches and the catch logs it.
                var cacheGroup = _groupedEntities.First(x => x.Key.Title == group.Key.Title);

                // A collapsed group is filled from the fresh copy and expanded; an expanded one is
                // emptied, while its header keeps the count set in GetGroup.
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
                LoggerService.Error(ex: e);
            }
            finally
            {
                IsBusy = false;
            }
        }

        protected override async Task<bool> MustLoadData()
        {
            return !await DatabaseService.IsContractAvailable(Year);
        }

        protected override async Task GetLastUpdateDate()
        {
            _updatedDate = await DatabaseService.GetContractsLastUpdate(Year);
            await base.GetLastUpdateDate();
        }

        protected override async Task GetSource()
        {
            _contractEntities = await DatabaseService.GetContracts(Year);
            _contractIdsWithBottomSheetAvailable = await DatabaseService.ContractIdsWithBottomSheetAvailable();

            await base.GetSource();
        }

        protected override async Task Refresh()
        {
            if (_cultures is null || _contractEntities is null)
                return;
            // Reset first, so an empty filter result leaves an empty list rather than the previous
            // groups.
            Contracts = new ObservableCollection<Grouping<AgriContractGroupEntityWrapper, AgriContractGroupItemEntityWrapper>>();
            // Example: contracts for cultures 3 and 7, whose positions are 2 and 1, put the
            // culture 7 group first; equal positions fall back to ordering by culture name.
            _groupedEntities =
                _contractEntities?
                    .Where(x => x.HarvestYear == Year && x.Direction == (IsBuy ? "A" : "V"))
                    .GroupBy(x => x.CultureId)
                    .Select(x => GetGroup(x, GetCulture(x.Key)))
                    .OrderBy(x => x.Key.Position)
                    .ThenBy(x => x.Key.Title);

            if (_groupedEntities?.Any() ?? false)
            {
                // Headers start collapsed and emptied; copying them into Contracts keeps these
                // instances, which later enumerations of _groupedEntities do not return.
                var cache = _groupedEntities.Select(x =>
                {
                    x.Key.IsCollapsed = true;
                    x.Clear();
                    return x;
                });
                Contracts = new ObservableCollection<Grouping<AgriContractGroupEntityWrapper, AgriContractGroupItemEntityWrapper>>(cache);
            }

            DisplayDirection = await DatabaseService.GetContractsDisplayDirection();

            await base.Refresh();
        }

        protected override async Task TryToUpdate()
        {
            // The second argument is false here and true for pull-to-refresh; otherwise both paths
            // match.
            await _syncService.LoadContracts(Year, false);
            await base.TryToUpdate();
        }

        protected override async Task TryToPullToRefresh()
        {
            await _syncService.LoadContracts(Year, true);
            await base.TryToPullToRefresh();
        }

        private Grouping<AgriContractGroupEntityWrapper, AgriContractGroupItemEntityWrapper> GetGroup(IGrouping<long, ContractEntity> entityGroup, ReferenceEntity culture)
        {
            return new Grouping<AgriContractGroupEntityWrapper, AgriContractGroupItemEntityWrapper>(
                new AgriContractGroupEntityWrapper(
                    culture?.Name,
                    entityGroup.Count(),
                    culture?.Position ?? 0),
                GetItems(entityGroup));
        }

        private IEnumerable<AgriContractGroupItemEntityWrapper> GetItems(IGrouping<long, ContractEntity> entityGroup)
        {
            return entityGroup.Select(item =>
            {
                // False when the id list is null or lacks this contract, so ManageContractCommand
                // does nothing for such items.
                var model = new AgriContractGroupItemEntityWrapper(item, _contractIdsWithBottomSheetAvailable?.Any(x => x == item.Id) ?? false);

                return model;
            });
        }

        private ReferenceEntity GetCulture(long cultureId)
        {
            // Null when no reference matches. GetCulture is only reached through _groupedEntities,
            // which Refresh builds only after checking that _cultures is not null.
            return _cultures.FirstOrDefault(x => x.ReferenceId == cultureId);
        }
        
        private async Task LoadContractFromTc()
        {
            try
            {
                if (!string.IsNullOrEmpty(_selectedContractId))
                {
                    var groupToUpdate = _groupedEntities?
                        .Where(group => group.Any(x => x.ContractId == _selectedContractId))
                        .FirstOrDefault();

                    // Found through a separate enumeration, so itemToShow is a new wrapper;
                    // ExecuteManageContractCommand only reads its ids and bottom-sheet flag.
                    var itemToShow = _groupedEntities?.Select(group => group.FirstOrDefault(x => x.ContractId == _selectedContractId)).FirstOrDefault(x => x != null);

                    if (groupToUpdate != null)
                    {
                        var group = Contracts.FirstOrDefault(x => x.Key.Title == groupToUpdate.Key.Title);

                        if (group != null)
                        {
                            // InitializeAsync still holds IsBusy, and both commands return at once
                            // while it is set; each clears it again in its finally, and
                            // InitializeAsync's finally clears it last.
                            IsBusy = false;
                            await ExecuteOnSelectedItemCommand(group);
                            if (itemToShow != null)
                                await ExecuteManageContractCommand(itemToShow);
                        }
                    }

                    // Cleared whether or not the contract was found, so a later InitializeAsync
                    // takes the base branch.
                    _selectedContractId = string.Empty;
                }
            }
            catch (Exception e)
            {
                // Errors here go to the console, not to LoggerService.
                Console.WriteLine(e);
            }
        }
    }
}
