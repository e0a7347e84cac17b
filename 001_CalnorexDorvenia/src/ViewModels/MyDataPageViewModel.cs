/*
 * Shows the user's data as cards. GetSource reads CardEntity records from the local database.
 * Refresh sorts them by Position and wraps each one with its own items. Selecting a card navigates
 * to the matching list page, passing the card's harvest year. Each override does its own step
 * before calling the ViewModelCompanyBase version, so base logic sees the updated fields.
 */
using Calnorex.Dorvenia.Commons;
using Calnorex.Dorvenia.Commons.Enums;
using Calnorex.Dorvenia.Model.Entities;
using Calnorex.Dorvenia.Model.EntityWrappers;
using Calnorex.Dorvenia.Services.Interfaces;
using PageUpX.Core.Log;
using Prism.Navigation;
using ReactiveUI;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Calnorex.Dorvenia.Services;
using Calnorex.Dorvenia.Helpers.Interfaces;

namespace Calnorex.Dorvenia.ViewModels
{
    public class MyDataPageViewModel : ViewModelCompanyBase
    {
        /// <summary>
        /// Set by GetSource and read by Refresh; null before the first load.
        /// </summary>
        IEnumerable<CardEntity> _entities;

        private ObservableCollection<CardEntityWrapper> _cards;
        private CardEntityWrapper _selectedItem;

        public MyDataPageViewModel(INavigationService navigationService,
             IAlertDialogService alertDialogService,
            IDatabaseService databaseService,
            IPuxLogger puxLogger, ISyncService syncService, IRequestService requestService, IPreferencesHelper preferencesHelper) :
            base(navigationService, alertDialogService, databaseService, puxLogger, syncService,requestService, preferencesHelper)
        {
            Title = "Mon espace";
        }

        public ObservableCollection<CardEntityWrapper> Cards
        {
            get => _cards;
            set
            {
                this.RaiseAndSetIfChanged(ref _cards, value);
            }
        }

        public CardEntityWrapper SelectedItem
        {
            get => _selectedItem;
            set
            {
                this.RaiseAndSetIfChanged(ref _selectedItem, value);
            }
        }

        /// <summary>
        /// The early return happens before the try, so its finally does not run. This method resets
        /// IsBusy but never sets it to true itself.
        /// </summary>
        protected override async Task ExecuteOnSelectedItemCommand(object obj)
        {
            if (IsBusy || SelectedItem == null) return;
            try
            {
                var parameter = new NavigationParameters();
                // Added for every card type, including Summary, whose target page receives it
                // without a permission check.
                parameter.Add("harvestYear", SelectedItem.HarvestYear);
                switch (SelectedItem.Type)
                {
                    case CardTypeEnum.Contract:
                        // When the permission is refused, the switch simply breaks without any
                        // message.
                        if (IsPermissionAllowed(PermissionCode.ContractList))
                        {
                            await NavigationService.NavigateAsync("Contracts", parameter);
                        }

                        break;
                    case CardTypeEnum.Delivery:
                        if (IsPermissionAllowed(PermissionCode.DeliveryList))
                        {
                            await NavigationService.NavigateAsync("Deliveries", parameter);
                        }
                        break;
                    case CardTypeEnum.Summary:
                        await NavigationService.NavigateAsync("DeliveriesSummary", parameter);
                        break;
                    case CardTypeEnum.Operation:
                        if (IsPermissionAllowed(PermissionCode.OperationList))
                        {
                            await NavigationService.NavigateAsync("OperationPage", parameter);
                        }
                        break;
                    case CardTypeEnum.Marging:
                        // Uses the shared navigation command with the enum, so the harvestYear
                        // parameter built above is not passed for this card type.
                        OnNavigateCommand.Execute(NavigationPageEnum.Margin);
                        break;
                }

            }
            catch (Exception ex)
            {
                this.LoggerService.Error(null, ex);
            }
            finally
            {
                IsBusy = false;

            }
        }

        /// <summary>
        /// Always true, so the base class never skips loading for this page.
        /// </summary>
        protected override async Task<bool> MustLoadData()
        {
            return true;
        }

        protected override async Task GetLastUpdateDate()
        {
            // Stores the date in the inherited field before the base call, so base logic reads the
            // fresh value.
            _updatedDate = await DatabaseService.GetMyDatasLastUpdateDate();
            await base.GetLastUpdateDate();
        }

        protected override async Task GetSource()
        {
            _entities = await DatabaseService.GetMyData();
            await base.GetSource();
        }

        protected override async Task TryToUpdate()
        {
            await _syncService.LoadMyData(false);
            await base.TryToUpdate();
        }

        protected override async Task TryToPullToRefresh()
        {
            // Differs from TryToUpdate only by passing true to LoadMyData.
            await _syncService.LoadMyData(true);
            await base.TryToPullToRefresh();
        }

        protected override async Task Refresh()
        {
            // Reset first so a null or empty source shows an empty list instead of stale cards.
            Cards = new ObservableCollection<CardEntityWrapper>();
            if (_entities != null && _entities.Any())
            {
                // Items are gathered from all cards and matched by CardId. An item listed under
                // card A but carrying card B's Id is therefore attached to B. Example: A (Id 1,
                // Position 2) and B (Id 2, Position 1) give B first, then A.
                Cards = new ObservableCollection<CardEntityWrapper>(_entities.OrderBy(x => x.Position)
                    .Select(x =>
                        new CardEntityWrapper(x,
                            _entities.SelectMany(i => i.Items).Where(c => c.CardId == x.Id),
                            defaultImagePath: "default_img")));
            }
            await base.Refresh();


        }

    }
}
