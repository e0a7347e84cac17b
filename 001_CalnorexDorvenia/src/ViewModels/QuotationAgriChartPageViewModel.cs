/*
 * Chart page view model that passes its injected services straight to ViewModelQuotationChartBase
 * and adds nothing of its own, so all of its behaviour comes from that base class.
 */
using Prism;
using Prism.Commands;
using Prism.Navigation;
using Calnorex.Dorvenia.Model;
using Calnorex.Dorvenia.Helpers.Interfaces;
using Calnorex.Dorvenia.Services.Interfaces;
using Calnorex.Dorvenia.ViewModels.Base;
using PageUpX.Core.Log;

namespace Calnorex.Dorvenia.ViewModels
{
    public class QuotationAgriChartPageViewModel : ViewModelQuotationChartBase
    {
        #region Constructors
        /// <summary>
        /// The parameters follow the base constructor's order one for one, so a service added there
        /// must be added here too.
        /// </summary>
        public QuotationAgriChartPageViewModel(INavigationService      navigationService,
                                               IAlertDialogService     alertDialogService,
                                               IDatabaseService        databaseService,
                                               IPuxLogger              puxLogger,
                                               ISyncService            syncService,
                                               IPreferencesHelper      preferencesHelper) :
            base(navigationService,
                 alertDialogService,
                 databaseService,
                 puxLogger,
                 syncService,
                 preferencesHelper) { }
        #endregion
    }
}
