/*
 * View model for the tabbed container page; it adds nothing to ViewModelBase, and its constructor
 * only forwards the injected navigation, dialog, database, logger and preferences services.
 */
using Prism.Navigation;

using Xamarin.Forms;
using Calnorex.Dorvenia.Model.Entities;
using Calnorex.Dorvenia.Services.Interfaces;
using PageUpX.Core.Log;
using Calnorex.Dorvenia.Helpers.Interfaces;

namespace Calnorex.Dorvenia.ViewModels
{
    public class MyTabbedPageViewModel : ViewModelBase
    {
        #region -- Constructor --


        public MyTabbedPageViewModel(INavigationService navigationService, IAlertDialogService alertDialogService, IDatabaseService databaseService, IPuxLogger puxLogger, IPreferencesHelper preferencesHelper)
            : base(navigationService, alertDialogService, databaseService, puxLogger, preferencesHelper)
        {
        }

        #endregion

    }
}
