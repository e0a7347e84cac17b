/*
 * Provides a base view model for list pages that load data on navigation, on pull to refresh, when
 * the buy switch flips and when the harvest year changes. InitializeAsync runs the first load
 * under IsBusy, choosing TryToUpdate or GetSource through the MustLoadData hook, and skips both on
 * back navigation. GetSource updates the last-update label and then calls Refresh, which waits
 * briefly and broadcasts an Added message to listeners. Most data steps are virtual hooks whose
 * defaults fall through to GetSource, so derived classes override only the stages they change.
 * OnSelectFolder switches the app into a chosen folder and restarts navigation at the loading
 * page.
 */
using Prism.Commands;
using Prism.Navigation;
using System;
using System.Linq;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Calnorex.Dorvenia.Helpers.Interfaces;
using Calnorex.Dorvenia.Services.Interfaces;
using ReactiveUI;
using Xamarin.Forms;
using Calnorex.Dorvenia.Services;
using Calnorex.Dorvenia.Themes;
using Xamarin.Essentials;
using Calnorex.Dorvenia.Commons.Enums;

namespace Calnorex.Dorvenia.ViewModels
{
    public class ViewModelRefreshingCollectionBase : ViewModelBase
    {
        /// <summary>
        /// Shared with derived classes; ViewModelCompanyBase uses it to reload multi-farm data
        /// after a company switch.
        /// </summary>
        protected readonly ISyncService _syncService;
        /// <summary>
        /// When set, GetLastUpdateDate formats it into LastUpdateDate; while null, the label keeps
        /// its previous text.
        /// </summary>
        protected DateTime? _updatedDate;

        public ViewModelRefreshingCollectionBase(INavigationService navigationService, IAlertDialogService alertDialogService, IDatabaseService databaseService, PageUpX.Core.Log.IPuxLogger puxLogger,  ISyncService syncService, IPreferencesHelper preferencesHelper)
            : base(navigationService, alertDialogService, databaseService, puxLogger, preferencesHelper)
        {
            _syncService = syncService;

            OnSelectedItemCommand = new DelegateCommand<object>(async (item) => await ExecuteOnSelectedItemCommand(item));
            RefreshCommand = new DelegateCommand(async () => await ExecuteRefreshCommand());
            OnSwitchCommand = new DelegateCommand(async () => await ExecuteOnSwitchCommand());
            OnYearCommand = new DelegateCommand(async () => await ExecuteOnYearCommand());

            // Runs during construction, before the observers below are attached, so an override
            // runs before the derived class's own constructor body.
            InitRxCollection();

            // WhenAnyValue emits the current value on subscription and Skip(1) drops it, so
            // OnYearCommand and OnSwitchCommand run only for later changes; since
            // RaiseAndSetIfChanged ignores an equal value, assigning the same value does not fire
            // them.
            this.WhenAnyValue(x => x.Year).Skip(1).InvokeCommand(OnYearCommand);
            this.WhenAnyValue(x => x.IsBuy).Skip(1).InvokeCommand(OnSwitchCommand);
        }

        protected override async Task InitializeAsync(INavigationParameters parameters)
        {

            try
            {
                IsBusy = true;

                await base.InitializeAsync(parameters);

                // _setYearPreferences is cleared only while Year takes the navigation value and is
                // restored afterwards; if the year differs, the assignment still reaches
                // OnYearCommand through the observer.
                if(parameters.TryGetValue("harvestYear", out int harvestYear))
                {
                    _setYearPreferences = false;
                    Year = harvestYear;
                    _setYearPreferences = true;
                }

                // On back navigation no load happens here; a page coming back into view relies on
                // its appearing logic, as in ViewModelCompanyBase's OnAppearing.
                if (parameters.GetNavigationMode() != NavigationMode.Back)
                {
                    // With the default MustLoadData returning true and TryToUpdate calling
                    // GetSource, both branches end in GetSource unless an override changes them.
                    if (await MustLoadData())
                    {
                        await TryToUpdate();
                    }
                    else
                    {
                        await GetSource();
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

        #region PROPERTIES

        private string _lastUpdateDate;
        /// <summary>
        /// Get the last update date
        /// </summary>
        public string LastUpdateDate
        {
            get => _lastUpdateDate;
            set
            {
                this.RaiseAndSetIfChanged(ref _lastUpdateDate, value);
            }
        }

        private bool _isRefreshing;
        /// <summary>
        /// Gets or sets Refreshing
        /// </summary>
        public bool IsRefreshing
        {
            get => _isRefreshing;
            set
            {
                this.RaiseAndSetIfChanged(ref _isRefreshing, value);
            }
        }

        private bool _isBuy;

        public bool IsBuy
        {
            get => _isBuy;
            set
            {
                this.RaiseAndSetIfChanged(ref _isBuy, value);
            }
        }

        #endregion

        #region COMMANDS

        /// <summary>
        /// Event when the user toggles the buy switch
        /// </summary>
        public DelegateCommand OnSwitchCommand { get; private set; }
        /// <summary>
        /// Execute the event OnSwitchCommand
        /// </summary>
        /// <returns></returns>
        protected virtual async Task ExecuteOnSwitchCommand()
        {
            // The busy check sits before try, so a skipped switch never reaches the finally and
            // cannot clear IsBusy set by a load still running.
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

        /// <summary>
        /// Event when user change the current harvest year
        /// </summary>
        public DelegateCommand OnYearCommand { get; private set; }
        /// <summary>
        /// Execute the event on OnYearCommand
        /// </summary>
        /// <returns></returns>
        protected virtual async Task ExecuteOnYearCommand()
        {
        }

        /// <summary>
        /// Event when user pull to refresh the list
        /// </summary>
        public DelegateCommand RefreshCommand { get; private set; }
        /// <summary>
        /// Execute the refresh command
        /// </summary>
        /// <returns></returns>
        protected virtual async Task ExecuteRefreshCommand()
        {
            try
            {
                // This return sits inside try, so the finally still clears IsRefreshing and stops
                // the pull-to-refresh indicator even when the refresh is skipped.
                if (IsBusy) return;
                await TryToPullToRefresh();
            }
            catch (Exception e)
            {
                LoggerService.Error(null, e);
            }
            finally
            {
                IsRefreshing = false;
            }
        }

        /// <summary>
        /// Event when user select a cell in the list
        /// </summary>
        public DelegateCommand<object> OnSelectedItemCommand { get; private set; }
        /// <summary>
        /// Execute the event on OnSelectedItemCommand
        /// </summary>
        /// <param name="obj">The cell selected in the list</param>
        /// <returns></returns>
        protected virtual async Task ExecuteOnSelectedItemCommand(object obj)
        {
        }

        #endregion

        #region DATA

        /// <summary>
        /// Init the RxCollection for OnSwitch and Pull To Refresh
        /// </summary>
        protected virtual void InitRxCollection()
        {
        }

        /// <summary>
        /// Check if the data must be refreshed with the API
        /// If not the data are loaded from SQlite
        /// </summary>
        /// <returns></returns>
        protected virtual async Task<bool> MustLoadData()
        {
            return true;
        }

        /// <summary>
        /// Get the last update date from the service
        /// </summary>
        protected virtual async Task GetLastUpdateDate()
        {
            // The label shows day/month/two-digit year and the time on a 24-hour clock.
            if (_updatedDate.HasValue)
                LastUpdateDate = $"Dernière mise à jour : {_updatedDate.Value:dd/MM/yy à HH:mm}";
        }

        /// <summary>
        /// Load the data from the SQlite model
        /// </summary>
        /// <returns></returns>
        protected virtual async Task TryToUpdate()
        {
            await GetSource();
        }

        /// <summary>
        /// Event when the user pull to refresh the list
        /// </summary>
        /// <returns></returns>
        protected virtual async Task TryToPullToRefresh()
        {
            await GetSource();
        }

        /// <summary>
        /// Load the data
        /// </summary>
        /// <returns></returns>
        protected virtual async Task GetSource()
        {
            // The label is updated first, then Refresh sends the Added message.
            await GetLastUpdateDate();

            await Refresh();
        }

        protected virtual async Task Refresh()
        {
            // Every refresh waits 250 ms before sending, including the one started from the buy
            // switch.
            await Task.Delay(250);
            try
            {
                // The string ChildrenAdded is the sender and Added is the message name, so a
                // listener must subscribe with string as the sender type. MessagingCenter runs
                // handlers synchronously, so an exception from a handler is caught here and
                // discarded.
                MessagingCenter.Send("ChildrenAdded", "Added");
            }
            catch (Exception)
            {
                // DONT CARE!!
            }
        }

        #endregion
        protected async Task OnSelectFolder(string companyName, long? parentId, long companyId)
        {
            
            
            // Only the SwitchFolder permission at Write access level continues; read-only access
            // returns silently before any prompt.
            if (IsPermissionAllowed(PermissionCode.SwitchFolder))
            {
                var permission = CurrentUser.Permissions.First(x => x.Code == PermissionCode.SwitchFolder);
                var isWritePermission = permission.AccessLevel == PermissionAccessLevel.Write;

                if (!isWritePermission) return;
                bool choice =
                await AlertDialogService.ConfirmAsync("Information", "", $"Ouvrir le dossier {companyName} ?", "Non", "Oui");

                if (!choice)
                    return;

                IsBusy = true;
                try
                {
                    PreferencesHelper.IsModeAgri = true;
                    // A child company opens its parent folder: parentId 5 with companyId 9 gives
                    // folder 5, and a null parentId gives folder 9.
                    var folderId = parentId ?? companyId;
                    PreferencesHelper.SelectedFolderId = folderId;
                    var selectedCompanies = await DatabaseService.GetCompanies(folderId);
                    // An empty or null list leaves UserCompanyIds as it was. With exactly one
                    // company, the passed-in id and name become the selection; with more, the
                    // stored selection is not written here.
                    if (selectedCompanies?.Any() == true)
                    {
                        if (selectedCompanies?.Count() == 1)
                        {
                            PreferencesHelper.SelectedCompanyId = companyId;
                            PreferencesHelper.SelectedCompanyName = companyName;
                        }

                        // Ids are joined with dashes, so companies 3 and 7 give "3-7".
                        PreferencesHelper.UserCompanyIds =
                            string.Join("-",selectedCompanies.Select(x => x.CompanyId));
                    }
                
                    // Being offline blocks the switch only when the folder has no local data; with
                    // internet, or with data already stored, the app moves on. The folder
                    // preferences above are written before this check.
                    if (Connectivity.NetworkAccess != NetworkAccess.Internet && !await DatabaseService.IsFolderAvailable())
                    {
                        await AlertDialogService.AlertError("Connexion à internet obligatoire",
                            "Aucune donnée n'est disponible pour ce dossier et votre connexion au réseau internet ne vous permet pas de récupérer les données.",
                            true);
                        PreferencesHelper.SetTC();
                    }
                    else
                    {
                        // IsBusy is cleared before navigating; the leading slash makes Prism start
                        // a new navigation stack at LoadingPage, passing syncAgri as true.
                        ThemeManager.ApplyAgriTheme();
                        IsBusy = false;
                        var navigationParams = new NavigationParameters
                        {
                            {"syncAgri", true}
                        };
                        await NavigationService.NavigateAsync("/LoadingPage", navigationParams); 
                    }
                }
                finally
                {
                    // There is no catch, so exceptions from dialogs, the database or navigation
                    // reach the caller after IsBusy is cleared.
                    IsBusy = false;
                }

               
            }
        }
    }
}
