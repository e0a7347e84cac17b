/*
 * Shows the history of one quotation for a chart: on navigation it reads the "item" parameter,
 * sets the title, asks the sync service to load that quotation, reads its history from the
 * database and rebuilds QuotationDetails. Quotation holds the newest entry, with Since set to the
 * oldest date.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive;
using System.Threading.Tasks;
using Calnorex.Dorvenia.Model.Entities;
using Calnorex.Dorvenia.Services.Interfaces;
using PageUpX.Core.Log;
using Prism.Navigation;
using ReactiveUI;
using Calnorex.Dorvenia.Helpers.Interfaces;

namespace Calnorex.Dorvenia.ViewModels.Base
{
    public class ViewModelQuotationChartBase : ViewModelBase
    {
        #region Private Fields

        private string _quotationId;
        private QuotationDetailEntity _item;
        private QuotationDetailHistoryEntity _quotation;
        private IEnumerable<QuotationDetailHistoryEntity> _entities;
        private readonly ISyncService _syncService;

        #endregion

        #region Constructors

        public ViewModelQuotationChartBase(
            INavigationService navigationService,
            IAlertDialogService alertDialogService,
            IDatabaseService databaseService, 
            IPuxLogger puxLogger,
            ISyncService syncService,
            IPreferencesHelper preferencesHelper)
            : base(navigationService, alertDialogService, databaseService, puxLogger, preferencesHelper)
        {
            _syncService = syncService;
        }

        #endregion

        #region Load

        protected override async Task OnNavigatedToAsync(INavigationParameters parameters)
        {
            try
            {
                IsBusy = true;

                await base.OnNavigatedToAsync(parameters);

                // A null item makes the next line throw; the catch logs it and the page keeps no
                // data.
                _item = parameters.GetValue<QuotationDetailEntity>("item");

                Title = _item.MarketName;

                _quotationId = _item.QuotationId;

                // The sync load is awaited before the database read in GetSource, so the history
                // read reflects what was just loaded.
                await GetSource();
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

        public override void OnAppearing()
        {
            base.OnAppearing();
        }

        #endregion

        #region Properties

        public QuotationDetailHistoryEntity Quotation
        {
            get => _quotation;
            set => this.RaiseAndSetIfChanged(ref _quotation, value);
        }

        public ObservableCollection<QuotationDetailHistoryEntity> QuotationDetails
        {
            get => _quotationDetails;
            set => this.RaiseAndSetIfChanged(ref _quotationDetails, value);
        }

        #endregion

        #region Private Methods

        private async Task GetSource()
        {
            await _syncService.LoadQuotations(_item.QuotationId);

            _entities = await DatabaseService.GetQuotationDetailsHistory(_item.QuotationId);

            await Refresh();
        }

        private async Task Refresh()
        {
            // Comparing with true treats a null _entities list like an empty one.
            if (_entities?.Any(x => x.QuotationId == _quotationId) == true)
            {
                // One entry is kept for each date and the rest are sorted oldest first; entries on
                // days 3, 1, 1 and 2 give days 1, 2 and 3.
                QuotationDetails = new ObservableCollection<QuotationDetailHistoryEntity>(
                    _entities.Where(x => x.QuotationId == _quotationId).DistinctBy(x => x.Date)
                        .OrderBy(x => x.Date));

                var quotation = QuotationDetails.Last();
                // The newest entry carries the date of the oldest one; with days 1 to 5 Quotation
                // is the day 5 entry with Since set to day 1.
                quotation.Since = QuotationDetails.First().Date;
                Quotation = quotation;

                // This is the same object just assigned to Quotation, so the flag also shows on
                // Quotation.
                QuotationDetails.Last().IsMarketClosed = true;
            }
            else
            {
                // With no matching history the chart gets an empty collection, and Quotation keeps
                // its previous value.
                QuotationDetails = new ObservableCollection<QuotationDetailHistoryEntity>();
            }
        }

        private ObservableCollection<QuotationDetailHistoryEntity> _quotationDetails;

        #endregion
    }
}
