/*
 * Adds company switching to the refreshing-collection base and keeps view models in step through a
 * FarmChanged message. The picker command stores the chosen company in preferences, reloads
 * multi-farm data through the sync service, then broadcasts FarmChanged. Each subscribed instance,
 * the sender included, answers by rerunning GetSource under IsBusy. Destroy drops the subscription
 * so a destroyed view model stops reloading.
 */
using Prism.Commands;
using Prism.Navigation;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Calnorex.Dorvenia.Commons.Enums;
using Calnorex.Dorvenia.Helpers.Interfaces;
using Calnorex.Dorvenia.Model.CustomObjects;
using Calnorex.Dorvenia.Model.EntityWrappers;
using Calnorex.Dorvenia.Services.Interfaces;
using Xamarin.Forms;

namespace Calnorex.Dorvenia.ViewModels
{
    public class ViewModelCompanyBase : ViewModelRefreshingCollectionBase
    {
        public ViewModelCompanyBase(INavigationService navigationService, IAlertDialogService alertDialogService, IDatabaseService databaseService, PageUpX.Core.Log.IPuxLogger puxLogger, ISyncService syncService, IRequestService requestService, IPreferencesHelper preferencesHelper)
            : base(navigationService, alertDialogService, databaseService, puxLogger, syncService, preferencesHelper)
        {
            OnSelectedCompanyCommand = new DelegateCommand(async () => await ExecuteOnSelectedCompanyCommand());

            // Clears any FarmChanged registration this instance already holds, so it is left with
            // only the handler added next.
            MessagingCenter.Unsubscribe<ViewModelBase>(this, Events.FarmChanged.ToString());
            // Fires for a FarmChanged sent by any ViewModelBase, including this instance's own
            // send after a company switch; failures are only logged, and IsBusy is cleared in
            // every case.
            MessagingCenter.Subscribe<ViewModelBase>(this, Events.FarmChanged.ToString(), async sender =>
            {
                try
                {
                    IsBusy = true;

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
            });
        }

        /// <summary>
        /// Event when the user tap the header company
        /// </summary>
        public DelegateCommand OnSelectedCompanyCommand { get; private set; }
        /// <summary>
        /// Execute the event OnSelectedCompanyCommand
        /// </summary>
        /// <returns></returns>
        protected async Task ExecuteOnSelectedCompanyCommand()
        {
            try
            {
                // Without the SwitchFarm permission the command does nothing and IsBusy is never
                // touched.
                if (!IsPermissionAllowed(PermissionCode.SwitchFarm)) return;

                var pickerList =
                    new ObservableCollection<PickerListItem>(Companies.Select(x => new PickerListItem(x)));

                // A null result means the picker was dismissed, so nothing changes.
                long? selectedCompanyId = await AlertDialogService.PickerCompaniesAsync(pickerList);

                if (selectedCompanyId != null)
                {
                    var selectedCompany = Companies.FirstOrDefault(x => x.CompanyId == selectedCompanyId.Value);


                    // Picking the company already stored in preferences, compared by name, ends
                    // the command without reloading.
                    if (PreferencesHelper.SelectedCompanyName == selectedCompany.CompanyName) return;

                    IsBusy = true;

                    PreferencesHelper.SelectedCompanyName = string.Empty;

                    // All stops at the first false, so the lambda returns true to make it visit
                    // and clear every company.
                    Companies.All(x =>
                    {
                        x.IsSelected = false;
                        return true;
                    });

                    selectedCompany.IsSelected = true;
                    SubTitle = selectedCompany.CompanyName;

                    PreferencesHelper.SelectedCompanyName = selectedCompany.CompanyName;
                    // An id of 0 is stored as null; any other id is stored as it is.
                    PreferencesHelper.SelectedCompanyId = selectedCompanyId != 0 ? (long?)selectedCompany.CompanyId : null;
                    // FarmChanged goes out only after the multi-farm load finishes, so receivers
                    // reload against the new selection.
                    await _syncService.LoadMultifarming();

                    MessagingCenter.Send<ViewModelBase>(this, Events.FarmChanged.ToString());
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

        /// <summary>
        /// Event when the page is appearing and load data
        /// </summary>
        public override async void OnAppearing()
        {
            // Data is loaded before the base appearing logic runs, unless a load is running: it
            // ends with its own GetSource, and a read begun beside it could end last, stale.
            if (!IsBusy)
                await GetSource();

            base.OnAppearing();
        }

        /// <summary>
        /// Unregister all your event during the destroying of the ViewModel/
        /// </summary>
        public override void Destroy()
        {
            // Without this, MessagingCenter would keep calling GetSource on this instance after it
            // is destroyed.
            MessagingCenter.Unsubscribe<ViewModelBase>(this, Events.FarmChanged.ToString());

            base.Destroy();
        }
    }
}
