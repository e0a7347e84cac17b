/*
 * Shows market quotations from the local database, grouped by market name, with each group's items
 * ordered by Position. Data comes in through the overridden hooks: TryToUpdate and
 * TryToPullToRefresh ask the sync service to load quotations before deferring to the base class,
 * GetSource reads the entities into a field, and Refresh builds the grouped collection from that
 * field. Toggling IsQuotationsExpanded runs a refresh that switches between full groups and a
 * short preview. A "Load" message whose sender is "QuotationResume" triggers an update.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Calnorex.Dorvenia.Helpers.Interfaces;
using Calnorex.Dorvenia.Model;
using Calnorex.Dorvenia.Model.Entities;
using Calnorex.Dorvenia.Services.Interfaces;
using PageUpX.Core.Log;
using Prism.Commands;
using Prism.Navigation;
using ReactiveUI;
using Xamarin.Forms;

namespace Calnorex.Dorvenia.ViewModels
{
    public class QuotationsViewModel : ViewModelRefreshingCollectionBase
    {
        /// <summary>
        /// Holds the last entity set read by GetSource; Refresh and GetLastUpdateDate both work
        /// from it, so neither sees any data until GetSource has run.
        /// </summary>
        private IEnumerable<QuotationDetailEntity> _quotationsEntities;
        private bool _isQuotationsExpanded;
        private ObservableCollection<Grouping<string, QuotationDetailEntity>> _quotations;
        /// <summary>
        /// Number of items shown per market while collapsed: a market with 6 quotations shows only
        /// its first 4 by Position.
        /// </summary>
        private readonly int _shortExpandedCount = 4;

        public QuotationsViewModel(INavigationService navigationService, IAlertDialogService alertDialogService, IDatabaseService databaseService, IPuxLogger puxLogger, ISyncService syncService, IPreferencesHelper preferencesHelper)
            : base(navigationService, alertDialogService, databaseService, puxLogger, syncService, preferencesHelper)
        {
            Title = "Cotations";

            ExpandAllQuotationsCommand = new DelegateCommand(async () => await ExecuteAllCommand());

            // WhenAnyValue also emits the current value on subscription, so the command runs once
            // at construction as well as on every later toggle.
            this
                .WhenAnyValue(x => x.IsQuotationsExpanded)
                .InvokeCommand(ExpandAllQuotationsCommand);

            // Removes any handler that an earlier instance registered under the same subscriber
            // string, so only this instance answers the message.
            MessagingCenter.Unsubscribe<String>("QuotationResume", "Load");
            MessagingCenter.Subscribe<String>("QuotationResume", "Load", async (sender) =>
            {
                try
                {
                    // Messages with any other sender string are ignored.
                    if (sender == "QuotationResume")
                    {
                        IsBusy = true;
                        // The update runs on the main thread and is awaited, so IsBusy stays set
                        // until it finishes and exceptions thrown in it reach the catch.
                        await Device.InvokeOnMainThreadAsync(async () =>
                        {
                            await TryToUpdate();
                        });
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

        public override void OnAppearing()
        {
            base.OnAppearing();
        }

        public bool IsQuotationsExpanded
        {
            get => _isQuotationsExpanded;
            set => this.RaiseAndSetIfChanged(ref _isQuotationsExpanded, value);
        }

        public ObservableCollection<Grouping<string, QuotationDetailEntity>> Quotations
        {
            get => _quotations;
            set => this.RaiseAndSetIfChanged(ref _quotations, value);
        }

        public DelegateCommand ExpandAllQuotationsCommand { get; private set; }

        async Task ExecuteAllCommand()
        {
            // A toggle made while another operation holds IsBusy is skipped, not queued.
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

        protected override async Task ExecuteOnSelectedItemCommand(object obj)
        {
            if (!(obj is QuotationDetailEntity item))
                return;
            await NavigationService.NavigateAsync("AgriQuotationDetails", new NavigationParameters {{"item", item}});
        }

        protected override async Task<bool> MustLoadData()
        {
             return true;
        }

        protected override async Task GetLastUpdateDate()
        {
            _updatedDate = await DatabaseService.GetQuotationsDetailLastUpdateDate();
            // Taken from the entity with the latest UpdatedAt, using its MarketClosedDate; this is
            // null when no entities are loaded.
            LastUpdateDate = _quotationsEntities?.OrderByDescending(x => x.UpdatedAt).FirstOrDefault()?.MarketClosedDate;
        }

        protected override async Task TryToUpdate()
        {
            // Passing false here, against true in TryToPullToRefresh, is the only difference
            // between the two load paths shown.
            await _syncService.LoadQuotations(false);
            await base.TryToUpdate();
        }

        protected override async Task TryToPullToRefresh()
        {
            await _syncService.LoadQuotations(true);
            await base.TryToPullToRefresh();
        }

        protected override async Task GetSource()
        {
            _quotationsEntities = await DatabaseService.GetQuotationDetails();
            await base.GetSource();
        }

        protected override async Task Refresh()
        {
            // Reset first so that an empty or missing source leaves an empty list rather than the
            // previous groups.
            Quotations = new ObservableCollection<Grouping<string, QuotationDetailEntity>>();
            if (_quotationsEntities != null && _quotationsEntities.Any())
            {
                var groups = _quotationsEntities.GroupBy(x => x.MarketName).Select(x => new Grouping<string, QuotationDetailEntity>(x.Key, IsQuotationsExpanded
                    ? GetItems(x)
                    : GetItems(x).Take(_shortExpandedCount)));
                Quotations = new ObservableCollection<Grouping<string, QuotationDetailEntity>>(groups);
            }

            await base.Refresh();
        }

        private IEnumerable<QuotationDetailEntity> GetItems(IEnumerable<QuotationDetailEntity> items)
        {
            // For example, positions 3, 1, 2 become 1, 2, 3, and only the item at position 3 gets
            // IsLastItem; the flag is set as the sequence is enumerated.
            items = items?.OrderBy(item => item.Position);
            return items?.Select(item =>
            {
                item.IsLastItem = item == items.Last();
                return item;
            });
        }
    }
}
