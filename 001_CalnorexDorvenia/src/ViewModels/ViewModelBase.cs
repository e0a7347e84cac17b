/*
 * Shared base for the app's Prism view models: it loads the current user, the company list and the
 * multi-farming flag on initialization, logs each navigation, re-checks the session when the app
 * resumes, and exposes navigation commands gated by user permissions. Prism's synchronous
 * lifecycle callbacks hand their async work to TaskMonitor, whose error handler logs the failure
 * and shows a generic alert. Much of the state is mirrored to PreferencesHelper, so writes to Year
 * and IsMultiFarming carry over to the next page. IsPermissionAllowed reads CurrentUser, which the
 * initialization, navigated-to and GetTab paths each reload from the database first. The three
 * command handlers share IsBusy so that taps are dropped while one of them is running.
 */
using ReactiveUI;
using Calnorex.Dorvenia.Helpers.Interfaces;
using Calnorex.Dorvenia.Model.EntityWrappers;
using Calnorex.Dorvenia.Model.Entities;
using Calnorex.Dorvenia.Services.Interfaces;
using Prism.AppModel;
using Prism.Commands;
using Prism.Navigation;
using Sharpnado.Tasks;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Calnorex.Dorvenia.Commons.Enums;
using Calnorex.Dorvenia.Helpers;
using Xamarin.Essentials;
using Prism;
using Newtonsoft.Json;
using Xamarin.Forms;
using Calnorex.Dorvenia.Model.BusinessModel;
using Calnorex.Dorvenia.Model.Entities.Interfaces;
using Xamarin.Forms.Internals;
using Calnorex.Dorvenia.Views.ClientPages.Dorvenia;
using PageUpX.Core.Log;
using Calnorex.Dorvenia.Themes;

namespace Calnorex.Dorvenia.ViewModels
{
    /// <summary>
    /// Subclasses override InitializeAsync, OnNavigatedToAsync, OnNavigatedFromAsync, OnAppearing,
    /// OnDisappearing and Destroy. An override of InitializeAsync or OnNavigatedToAsync that skips
    /// the base call leaves CurrentUser unloaded, and IsPermissionAllowed then treats every code as
    /// allowed.
    /// </summary>
    public class ViewModelBase : ReactiveObject, IInitialize, INavigationAware, IDestructible, IPageLifecycleAware, IActiveAware
    {
        #region Private Fields
        /// <summary>
        /// When true, every Year assignment is also written to
        /// PreferencesHelper.SelectedDefaultHarvestYear. A subclass can clear it to change Year
        /// without touching the stored default.
        /// </summary>
        protected bool _setYearPreferences;
        private bool _isActive;
        private UserEntity _currentUser;
        private bool _isBusy;
        private string _isBusyMessage;
        private string _title;
        private string _subTitle;
        private bool _isUserTCModeAgri;
        private bool _isUserTC;
        private bool _isBLVisible;
        private int _year;
        private bool _isMultiFarming;
        #endregion
        #region Services
        /// <summary>
        /// Each service is assigned once in the constructor and cannot be replaced afterwards.
        /// </summary>
        protected IDatabaseService DatabaseService { get; private set; }
        protected INavigationService NavigationService { get; private set; }
        protected IAlertDialogService AlertDialogService { get; private set; }
        protected IPuxLogger LoggerService { get; private set; }
        protected IPreferencesHelper PreferencesHelper { get; private set; }

        #endregion

        #region Constructors
        public ViewModelBase(INavigationService navigationService,
                             IAlertDialogService alertDialogService,
                             IDatabaseService databaseService,
                             IPuxLogger puxLogger,
                             IPreferencesHelper preferencesHelper)
        {
            NavigationService = navigationService;
            AlertDialogService = alertDialogService;
            DatabaseService = databaseService;
            LoggerService = puxLogger;
            PreferencesHelper = preferencesHelper;
            // The flag is set before Year is assigned, so this first assignment writes the stored
            // year straight back to preferences.
            _setYearPreferences = true;
            Year = PreferencesHelper.SelectedDefaultHarvestYear;
            // Starts from the stored value until InitializeAsync recomputes it. The setter writes
            // the value back unchanged.
            IsMultiFarming = PreferencesHelper.IsMultiFarming;

            // DelegateCommand.Execute does not await these async lambdas. Callers that invoke
            // Execute therefore continue before the navigation finishes.
            OnNavigateCommand = new DelegateCommand<NavigationPageEnum?>(async (page) => await ExecuteOnNavigateCommand(page));
            OnSelectedCardCommand = new DelegateCommand<object>(async (obj) => await ExecuteOnSelectedCardCommand(obj));
            OnBackTCCommand = new DelegateCommand(async () => await ExecuteOnBackTCCommand());

            // The subscriber key is the string literal, not this instance. Unsubscribing first
            // therefore leaves only the handler of the most recently constructed view model;
            // without it, every live view model would toast each message again.
            MessagingCenter.Unsubscribe<string, string>("Toast", "Send");
            MessagingCenter.Subscribe<string, string>("Toast", "Send", (sender, message) =>
            {
                // Only messages sent with the sender string "Toast" are shown.
                if (sender == "Toast")
                    AlertDialogService.Toast(message);
            });

            // Same replace-then-subscribe pattern as the toast handler, so only one handler ends
            // the session.
            MessagingCenter.Unsubscribe<string>("FinishSession", "FinishSession");
            MessagingCenter.Subscribe<string>("FinishSession", "FinishSession",
                async (sender) =>
                {
                    if (sender == "FinishSession")
                    {
                        // The leading slash makes Prism reset the navigation stack, so back
                        // navigation cannot return into the ended session.
                        await NavigationService.NavigateAsync("/NavigationPage/AuthenticationPage");
                    }
                });
        }
        #endregion

        #region Initializers
        /// <summary>
        /// Prism calls this synchronously. TaskMonitor runs InitializeAsync without blocking, and
        /// on a fault its handler passes each inner exception of the AggregateException to
        /// HandleException and returns true, so none is rethrown.
        /// </summary>
        public void Initialize(INavigationParameters parameters)
        {
            TaskMonitor.Create(InitializeAsync(parameters), null, t =>
            {
                t.Exception.Handle(ex =>
                {
                    HandleException(ex);
                    return true;
                });
            });
        }
        /// <summary>
        /// Loads the user first, because the permission check just below depends on it. The method
        /// then decides the multi-farming mode from the user type and the number of companies.
        /// </summary>
        protected virtual async Task InitializeAsync(INavigationParameters parameters)
        {
            CurrentUser = await DatabaseService.GetUser();

            // The delivery-note flag needs both agri mode and the Ceretrace permission. If no user
            // is stored, the permission check passes, so only agri mode decides.
            IsBLVisible = PreferencesHelper.IsModeAgri && IsPermissionAllowed(PermissionCode.Ceretrace);

            // Non-TC users, and TC users in agri mode, load a company list. The else-if branch
            // covers TC users outside agri mode, who are always multi-farming.
            if (!PreferencesHelper.IsUserTC || PreferencesHelper.IsModeAgri)
            {
                // A null or zero SelectedFolderId loads all companies. Any other value, such as
                // 12, loads only that folder's companies.
                IEnumerable<CompanyEntityWrapper> companies = PreferencesHelper.SelectedFolderId.GetValueOrDefault() != 0 ? await DatabaseService.GetCompanies(PreferencesHelper.SelectedFolderId.Value) : await DatabaseService.GetCompanies();

                // With one company or none, no selector is built and multi-farming is off. A null
                // list also falls to the else branch, because the null-propagated count is not
                // greater than 1.
                if (companies?.Count() > 1)
                {
                    ObservableCollection<CompanyEntityWrapper> temp = new ObservableCollection<CompanyEntityWrapper>(companies);
                    // A synthetic entry with id 0 is appended last to stand for all companies. A
                    // stored SelectedCompanyId of 0 is how that choice is kept.
                    temp.Add(new CompanyEntityWrapper(0, 0, "Toutes les exploitations", string.Empty, true, null, null));
                    Companies = temp;


                    // Keeps the stored name when a real company is selected. Only a stored id of 0
                    // maps back to the all-companies label.
                    PreferencesHelper.SelectedCompanyName = PreferencesHelper.SelectedCompanyId == 0 ? "Toutes les exploitations" : PreferencesHelper.SelectedCompanyName;
                    IsMultiFarming = true;
                }
                else
                {
                    IsMultiFarming = false;
                }
            }
            else if (PreferencesHelper.IsUserTC && !PreferencesHelper.IsModeAgri)
            {
                IsMultiFarming = true;
            }
            else
            {
                IsMultiFarming = false;
            }

            await Task.FromResult(0);
        }
        #endregion

        #region Activity lifecycle

        /// <summary>
        /// Same non-blocking pattern as Initialize: faults go to HandleException and are marked
        /// handled.
        /// </summary>
        public void OnNavigatedFrom(INavigationParameters parameters)
        {
            TaskMonitor.Create(OnNavigatedFromAsync(parameters), null, t =>
            {
                t.Exception.Handle(ex =>
                {
                    HandleException(ex);
                    return true;
                });
            });
        }

        /// <summary>
        /// Completed default, so the monitoring wrapper always receives a task even when a subclass
        /// does not override this.
        /// </summary>
        protected virtual Task OnNavigatedFromAsync(INavigationParameters parameters)
        {
            return Task.FromResult(0);
        }

        /// <summary>
        /// Reloads CurrentUser on every arrival, so permission checks use the latest stored user
        /// even when the page is returned to.
        /// </summary>
        protected virtual async Task OnNavigatedToAsync(INavigationParameters parameters)
        {
            CurrentUser = await DatabaseService.GetUser();

            var path = NavigationService.GetNavigationUriPath();
            // Only plain paths are logged. "/NavigationPage/HomePage" logs the navigation mode
            // followed by "HomePage", while a tabbed URI built by GetTab contains "?" and is
            // skipped.
            if (!string.IsNullOrEmpty(path)
                && path.Contains("/")
                && !path.Contains("?"))
            {
                LoggerService.Info($"{parameters.GetNavigationMode()} {path.Split('/').Last()}");

                // Parameters are serialized to JSON only when at least one is present.
                if(parameters?.Any() == true)
                    LoggerService.Info(JsonConvert.SerializeObject(parameters)??"");
            }
            
            await Task.FromResult(0);
        }

        /// <summary>
        /// Prism entry point; the async work runs under TaskMonitor with the same error handling as
        /// Initialize.
        /// </summary>
        public void OnNavigatedTo(INavigationParameters parameters)
        {
            TaskMonitor.Create(OnNavigatedToAsync(parameters), null, t =>
            {
                t.Exception.Handle(ex =>
                {
                    HandleException(ex);
                    return true;
                });
            });
        }

        /// <summary>
        /// Header values are re-read from preferences on each appearance, so a company or mode
        /// change made on another page shows up here.
        /// </summary>
        public virtual async void OnAppearing()
        {
            LoggerService.Debug("@@@@@@@@@@@@@@@@ " + NavigationService.GetNavigationUriPath());
            SubTitle = PreferencesHelper.SelectedCompanyName;
            IsUserTCModeAgri = PreferencesHelper.IsModeAgri;
            IsUserTC = PreferencesHelper.IsUserTC;

            // Re-registered on every appearance under a shared string subscriber. The resume
            // handler therefore belongs to the view model whose page appeared last.
            MessagingCenter.Unsubscribe<string>("OnResume", "OnResume");
            MessagingCenter.Subscribe<string>("OnResume", "OnResume", async (sender) =>
            {
                if (sender == "OnResume")
                {
                    // The session counts as ended when either token is empty or the refresh token
                    // expiry is now or already past. In that case the app goes to authentication,
                    // unless that page is already shown.
                    if (string.IsNullOrEmpty(PreferencesHelper.Token)
                        || string.IsNullOrEmpty(PreferencesHelper.RefreshToken)
                        || PreferencesHelper.RefreshTokenExpirationDate <= DateTime.Now)
                    {
                        if (NavigationService.GetNavigationUriPath() != "/NavigationPage/AuthenticationPage")
                        {
                            await NavigationService.NavigateAsync("/NavigationPage/AuthenticationPage");
                        }
                    }
                    else
                    {
                        // With a valid session, the page shown inside the root NavigationPage
                        // decides which reload message is sent. Each message uses the name "Load"
                        // with a page-specific sender string, and any other page type gets
                        // nothing.
                        Page current = Application.Current.MainPage;

                        if (current is NavigationPage page)
                        {
                            current = page.CurrentPage;

                            if (current is MyTabbedPage tabs)
                            {
                                if (tabs.CurrentPage is HomePage)
                                {
                                    MessagingCenter.Send<string>("HomeResume", "Load");
                                }
                                else if (tabs.CurrentPage is PricesPage)
                                {
                                    MessagingCenter.Send<string>("PricesResume", "Load");
                                }
                            }

                            current = page.CurrentPage;
                            // Checked independently of the tab check, for a quotations page pushed
                            // directly onto the navigation stack.
                            if (current is QuotationsPage quotationsPage)
                            {
                                MessagingCenter.Send<string>("QuotationResume", "Load");
                            }
                        }
                    }
                }
            });
        }

        /// <summary>
        /// Empty hooks that subclasses may override; the base keeps no resources to release.
        /// </summary>
        public virtual void OnDisappearing()
        {
        }

        public virtual void Destroy()
        {
        }

        #endregion

        #region Bindings
        /// <summary>
        /// IsActiveChanged is raised only through RaiseIsActiveChanged. The IsActive setter raises
        /// just the ReactiveUI property change.
        /// </summary>
        public event EventHandler IsActiveChanged;

        public bool IsActive
        {
            get => _isActive;
            set => this.RaiseAndSetIfChanged(ref _isActive, value);
        }

        protected virtual void RaiseIsActiveChanged()
        {
            IsActiveChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Source of the permission list read by IsPermissionAllowed. It stays null until the first
        /// database load completes.
        /// </summary>
        public UserEntity CurrentUser
        {
            get => _currentUser;
            set => this.RaiseAndSetIfChanged(ref _currentUser, value);
        }

        /// <summary>
        /// The command handlers also use this as a re-entrancy guard: a command started while it is
        /// true returns at once.
        /// </summary>
        public bool IsBusy
        {
            get => _isBusy;
            set => this.RaiseAndSetIfChanged(ref _isBusy, value);
        }

        public string IsBusyMessage
        {
            get => _isBusyMessage;
            set => this.RaiseAndSetIfChanged(ref _isBusyMessage, value);
        }

        public string Title
        {
            get => _title;
            set => this.RaiseAndSetIfChanged(ref _title, value);
        }

        public string SubTitle
        {
            get => _subTitle;
            set => this.RaiseAndSetIfChanged(ref _subTitle, value);
        }

        public bool IsUserTCModeAgri
        {
            get => _isUserTCModeAgri;
            set => this.RaiseAndSetIfChanged(ref _isUserTCModeAgri, value);
        }

        public bool IsUserTC
        {
            get => _isUserTC;
            set => this.RaiseAndSetIfChanged(ref _isUserTC, value);
        }

        public bool IsBLVisible
        {
            get => _isBLVisible;
            set => this.RaiseAndSetIfChanged(ref _isBLVisible, value);
        }

        public int Year
        {
            get => _year;
            set
            {
                // RaiseAndSetIfChanged skips notification when the value is unchanged. The
                // preference write below still runs on every assignment while _setYearPreferences
                // is true.
                this.RaiseAndSetIfChanged(ref _year, value);
                if (_setYearPreferences)
                    PreferencesHelper.SelectedDefaultHarvestYear = value;
            }
        }

        public bool IsMultiFarming
        {
            get => _isMultiFarming;
            set
            {
                this.RaiseAndSetIfChanged(ref _isMultiFarming, value);
                // Always persisted, so the value computed by one view model is the one the next
                // view model reads in its constructor.
                PreferencesHelper.IsMultiFarming = value;
            }
        }

        /// <summary>
        /// Plain property with no change notification. InitializeAsync fills it only when there is
        /// more than one company; otherwise it keeps its earlier value.
        /// </summary>
        public ObservableCollection<CompanyEntityWrapper> Companies { get; set; }
        #endregion

        #region Commands

        public DelegateCommand<NavigationPageEnum?> OnNavigateCommand { get; private set; }

        /// <summary>
        /// Maps a page enum to a Prism navigation. Most cases navigate only when the user holds the
        /// matching permission and the last path segment does not already name the target.
        /// </summary>
        private async Task ExecuteOnNavigateCommand(NavigationPageEnum? page)
        {
            if (IsBusy) return;
            try
            {
                IsBusy = true;

                // current is the text after the last slash, so "/NavigationPage/HomePage" gives
                // "HomePage". A null path leaves current null, which never equals a page name, so
                // the navigation goes ahead.
                var current = NavigationService.GetNavigationUriPath() != null ? NavigationService.GetNavigationUriPath().Split('/').Last() : null;
                if (page != null)
                {
                    switch (page)
                    {
                        // Authentication, PrivateInformations and values with no case do nothing.
                        case NavigationPageEnum.Authentication:
                            break;
                        case NavigationPageEnum.Home:
                            if (current != "HomePage")
                                await NavigationService.NavigateAsync("HomePage");
                            break;
                        // Unlike Home, which pushes onto the current stack, this uses an absolute
                        // URI that replaces the whole stack with a fresh NavigationPage.
                        case NavigationPageEnum.HomeFromAuth:
                            if (current != "HomePage")
                                await NavigationService.NavigateAsync("/NavigationPage/HomePage");
                            break;
                        case NavigationPageEnum.Menu:
                            if (current != "MenuPage")
                                await NavigationService.NavigateAsync("MenuPage");
                            break;
                        case NavigationPageEnum.PrivateInformations:
                            {
                                break;
                            }
                        case NavigationPageEnum.Logout:
                            // Logout waits one second, then resets the theme and clears the token
                            // and the folder, company and company-id selections. It then resets
                            // the stack to the authentication page, so the next login starts with
                            // nothing selected.
                            await Task.Delay(TimeSpan.FromSeconds(1));

                            ThemeManager.ApplyBaseTheme();
                            PreferencesHelper.DeleteToken();
                            PreferencesHelper.SelectedFolderId = null;
                            PreferencesHelper.SelectedCompanyId = null;
                            PreferencesHelper.SelectedCompanyName = string.Empty;
                            PreferencesHelper.UserCompanyIds = string.Empty;

                            await NavigationService.NavigateAsync("/NavigationPage/AuthenticationPage");
                            break;
                        case NavigationPageEnum.QrCode:
                            // Has neither a permission check nor a current-page check, so each
                            // accepted tap pushes another instance.
                            await NavigationService.NavigateAsync("QrcodePage");
                            break;
                        case NavigationPageEnum.Contracts:
                            if (IsPermissionAllowed(PermissionCode.ContractList) && current != "Contracts")
                                await NavigationService.NavigateAsync("Contracts");
                            break;
                        case NavigationPageEnum.Offers:
                            if (IsPermissionAllowed(PermissionCode.OfferList) && current != "OffersPage")
                            {
                                // Tab targets go through GetTab, which rebuilds the whole tabbed
                                // root with the requested tab selected, instead of pushing a
                                // single page.
                                var navService = NavigationService;
                                var nav = await GetTab("OffersPage");
                                await navService.NavigateAsync(nav);
                            }
                            break;
                        case NavigationPageEnum.MyData:
                            if (IsPermissionAllowed(PermissionCode.MyData) && current != "MyData")
                            {
                                var navService = NavigationService;
                                var nav = await GetTab("MyData");
                                await navService.NavigateAsync(nav);
                            }
                            break;
                        case NavigationPageEnum.Deliveries:
                            if (IsPermissionAllowed(PermissionCode.DeliveryList) && current != "Deliveries")
                                await NavigationService.NavigateAsync("Deliveries");
                            break;
                        case NavigationPageEnum.Folders:
                            if (IsPermissionAllowed(PermissionCode.SwitchFolder) && current != "FoldersPage")
                            {
                                var navService = NavigationService;
                                var nav = await GetTab("FoldersPage");
                                await navService.NavigateAsync(nav);
                            }
                            break;
                        case NavigationPageEnum.TcDeliveries:
                            if (IsPermissionAllowed(PermissionCode.DeliveryList) && current != "TcDeliveries")
                                await NavigationService.NavigateAsync("TcDeliveries");
                            break;
                        case NavigationPageEnum.Market:
                            if (IsPermissionAllowed(PermissionCode.Market) && current != "MarketInformations")
                            {
                                var navService = NavigationService;
                                var nav = await GetTab("MarketInformations");
                                await navService.NavigateAsync(nav);
                            }
                            break;
                        case NavigationPageEnum.Prices:
                            if (IsPermissionAllowed(PermissionCode.Prices) && current != "Prices")
                            {
                                var navService = NavigationService;
                                var nav = await GetTab("Prices");
                                await navService.NavigateAsync(nav);
                            }
                            break;
                        case NavigationPageEnum.Cotations:
                            if (IsPermissionAllowed(PermissionCode.QuotationList) && current != "CotationsPage")
                                await NavigationService.NavigateAsync("CotationsPage");
                            break;
                        case NavigationPageEnum.DeliveriesSummary:
                            if (current != "DeliveriesSummary")
                                await NavigationService.NavigateAsync("DeliveriesSummary");
                            break;
                        case NavigationPageEnum.Margin:
                            if (IsPermissionAllowed(PermissionCode.Marging) && current != "MargePage")
                                await NavigationService.NavigateAsync("MargePage");
                            break;
                        case NavigationPageEnum.AgriContract:
                            if (IsPermissionAllowed(PermissionCode.ContractList) && current != "AgriContractPage")
                                await NavigationService.NavigateAsync("AgriContractPage");
                            break;
                        case NavigationPageEnum.Settings:
                            if (current != "SettingsPage")
                                await NavigationService.NavigateAsync("SettingsPage");
                            break;
                        case NavigationPageEnum.Operation:
                            if (IsPermissionAllowed(PermissionCode.OperationList) && current != "OperationPage")
                                await NavigationService.NavigateAsync("OperationPage");
                            break;
                        case NavigationPageEnum.Ceretrace:
                            if (IsPermissionAllowed(PermissionCode.Ceretrace) && current != "BLFormStep1Page")
                                await NavigationService.NavigateAsync("BLFormStep1Page");
                            break;
                        case NavigationPageEnum.CeretraceUser:
                            if (IsPermissionAllowed(PermissionCode.CeretraceUser) && current != "CeretraceFormUser")
                                await NavigationService.NavigateAsync("CeretraceFormUser");
                            break;
                        default:
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                // Failures are only logged, never shown. The finally block clears IsBusy on every
                // path through the try.
                LoggerService.Error(null, ex);
            }
            finally
            {
                IsBusy = false;
            }
        }

        public DelegateCommand<object> OnSelectedCardCommand { get; private set; }

        /// <summary>
        /// Dispatches on the runtime type of the tapped item: a dashboard card, a quotation, or a
        /// generic home card. Any other object is ignored.
        /// </summary>
        private async Task ExecuteOnSelectedCardCommand(object obj)
        {
            if (IsBusy) return;
            try
            {
                IsBusy = true;

                switch (obj)
                {
                    case CardEntityWrapper card when card != null:

                        // The card's harvest year is passed only to the agri-mode targets; the TC
                        // pages open without it.
                        NavigationParameters harvestYear = new NavigationParameters() { { "harvestYear", card.HarvestYear } };

                        switch (card.Type)
                        {
                            case CardTypeEnum.Contract:
                                if (IsPermissionAllowed(PermissionCode.ContractList))
                                {
                                    if (PreferencesHelper.IsModeAgri)
                                    {
                                        await NavigationService.NavigateAsync("AgriContractPage", harvestYear);
                                    }
                                    else
                                        await NavigationService.NavigateAsync("Contracts");
                                }
                                break;
                            case CardTypeEnum.Delivery:
                                if (PreferencesHelper.IsModeAgri)
                                {
                                    if (IsPermissionAllowed(PermissionCode.DeliveryList))
                                        await NavigationService.NavigateAsync("Deliveries", harvestYear);
                                }
                                else
                                {
                                    if (IsPermissionAllowed(PermissionCode.DeliveryList))
                                        await NavigationService.NavigateAsync("TcDeliveries");
                                }
                                break;
                            // Summary and operation cards do nothing outside agri mode. Margin
                            // cards check only the permission.
                            case CardTypeEnum.Summary:
                                if (PreferencesHelper.IsModeAgri)
                                    await NavigationService.NavigateAsync("DeliveriesSummary", harvestYear);
                                break;
                            case CardTypeEnum.Operation:
                                if (PreferencesHelper.IsModeAgri)
                                    if (IsPermissionAllowed(PermissionCode.OperationList))
                                        await NavigationService.NavigateAsync("OperationPage", harvestYear);
                                break;
                            case CardTypeEnum.Marging:
                                if (IsPermissionAllowed(PermissionCode.Marging))
                                    await NavigationService.NavigateAsync("MargePage");
                                break;
                        }

                        break;
                    case QuotationEntityWrapper quotation when quotation != null:

                        if (IsPermissionAllowed(PermissionCode.QuotationList))
                            await NavigationService.NavigateAsync("CotationsPage");

                        break;
                    case CardHomeGenericEntity generic when generic != null:

                        // Cleared before delegating, because ExecuteOnNavigateCommand returns
                        // immediately while IsBusy is true.
                        IsBusy = false;
                        // A non-null year replaces the stored default harvest year before
                        // navigating. This view model's Year property is not changed.
                        if (generic.HarvestYear != null)
                            PreferencesHelper.SelectedDefaultHarvestYear = generic.HarvestYear.Value;

                        // Offers are opened only when IsUserTCModeAgri is true and prices only
                        // when it is false. Contracts and deliveries choose the agri page or the
                        // TC page from the same flag, which holds the mode read at the last
                        // OnAppearing.
                        switch (generic.Type)
                        {
                            case GenericHomeCardEnum.Offers:
                                if (IsUserTCModeAgri)
                                    OnNavigateCommand.Execute(NavigationPageEnum.Offers);

                                break;
                            case GenericHomeCardEnum.Contracts:
                                {
                                    OnNavigateCommand.Execute(IsUserTCModeAgri ? NavigationPageEnum.AgriContract : NavigationPageEnum.Contracts);
                                    break;
                                }
                            case GenericHomeCardEnum.Deliveries:
                                OnNavigateCommand.Execute(IsUserTCModeAgri ? NavigationPageEnum.Deliveries : NavigationPageEnum.TcDeliveries);
                                break;
                            case GenericHomeCardEnum.Prices:
                                if (!IsUserTCModeAgri)
                                    OnNavigateCommand.Execute(NavigationPageEnum.Prices);
                                break;
                        }

                        break;
                }
            }
            catch (Exception ex)
            {
                LoggerService.Error(null, ex);
            }
            finally
            {
                IsBusy = false;
            }
        }

        public DelegateCommand OnBackTCCommand { get; private set; }

        /// <summary>
        /// Switches preferences and theme back to the TC profile, then resets the stack to the
        /// loading page with backToTC set to true.
        /// </summary>
        private async Task ExecuteOnBackTCCommand()
        {
            if (IsBusy) return;
            try
            {
                IsBusy = true;

                PreferencesHelper.SetTC();

                ThemeManager.ApplyTCTheme();

                IsBusy = false;
                await NavigationService.NavigateAsync("/LoadingPage", new NavigationParameters { { "backToTC", true } });
            }
            catch (Exception ex)
            {
                LoggerService.Error(null, ex);
            }
            finally
            {
                IsBusy = false;
            }
        }
        #endregion

        #region Exceptions
        /// <summary>
        /// Logs the exception and shows the generic error alert. It is called from the TaskMonitor
        /// error handlers, which do not await it.
        /// </summary>
        private async void HandleException(Exception ex)
        {
            LoggerService.Error(null, ex);

            await AlertError().ConfigureAwait(true);
        }

        /// <summary>
        /// Only NetworkAccess.Internet counts as connected. ConstrainedInternet, Local or None
        /// return false after a toast when isToast is true, or after a blocking alert otherwise.
        /// </summary>
        public async Task<bool> CheckInternetConnexion(bool isToast = false)
        {
            if (Connectivity.NetworkAccess != NetworkAccess.Internet)
            {
                if (isToast)
                    await AlertDialogService.Toast("Votre connexion ne vous permet pas de mettre à jour les données");
                else
                    await AlertDialogService.AlertError("Connexion à internet obligatoire", "La connexion au réseau internet est obligatoire pour le bon fonctionnement de l’application. Veuillez vérifier que votre Wifi ou vos données mobiles sont activées, puis appuyer sur “OK”", true);

                return false;
            }

            return true;
        }

        public async Task AlertError()
        {
            await AlertDialogService.AlertError("Erreur", "Une erreur est survenue.", true);
        }

        /// <summary>
        /// Returns false after showing an alert for failure results, and true otherwise. A null
        /// result, OfferExpired and any value not listed all count as success.
        /// </summary>
        protected async Task<bool> CheckForApiResult<T>(DataResult<T> result, string message = null, bool isToast = false) where T : class
        {
            // Server error texts take priority over the caller's message: two errors "A" and "B"
            // give "A\nB". With no errors the message argument is used, and if that is also null
            // the default text below applies.
            string errorMessage = result?.Errors?.Values?.Any() == true ? String.Join("\n", result?.Errors?.Values) : message;

            switch (result?.ApiResult)
            {
                case ApiResult.ApiError:
                case ApiResult.ServerError:
                case ApiResult.Exception:
                    if (isToast)
                        await AlertDialogService.Toast(errorMessage ?? "Une erreur est survenue lors de la récupération des données");
                    else
                        await AlertDialogService.AlertError("Erreur", errorMessage ?? "Une erreur est survenue.", true);
                    return false;
                case ApiResult.TokenExpired:
                    await AlertDialogService.AlertError("Session expirée", "Votre session a expiré. Merci de vous reconnecter.", true);
                    // After the alert, the authentication page is pushed relative to the current
                    // stack rather than replacing it.
                    await NavigationService.NavigateAsync("AuthenticationPage");
                    return false;
                case ApiResult.NoInternet:
                    if (isToast)
                        await AlertDialogService.Toast("Votre connexion ne vous permet pas de mettre à jour les données");
                    else
                        await AlertDialogService.AlertError("Connexion à internet obligatoire", "La connexion au réseau internet est obligatoire pour le bon fonctionnement de l’application. Veuillez vérifier que votre Wifi ou vos données mobiles sont activées, puis appuyer sur “OK”", true);
                    return false;
                case ApiResult.OfferExpired:
                    return true;
                default:
                    break;
            }

            return true;
        }

        #endregion

        #region Permissions

        public bool IsPermissionAllowed(PermissionCode code)
        {
            // Only an entry whose AccessLevel is Inaccessible denies access. A null user, a null
            // permission list or a missing code all give true, because the null-propagated level
            // does not equal Inaccessible. Only the first entry for a code is read.
            return CurrentUser?.Permissions?.FirstOrDefault(x => x.Code == code)?.AccessLevel != PermissionAccessLevel.Inaccessible;
        }

        #endregion

        #region Methods
        /// <summary>
        /// TC users outside agri mode get the TC theme; every other combination gets the agri
        /// theme.
        /// </summary>
        protected void SetTheme()
        {
            if (PreferencesHelper.IsUserTC && !PreferencesHelper.IsModeAgri)
            {
                ThemeManager.ApplyTCTheme();
            }
            else
            {
                ThemeManager.ApplyAgriTheme();
            }
        }

        /// <summary>
        /// Builds a Prism URI that replaces the stack with MyTabbedPage, with HomePage always as
        /// the first tab, followed by the tabs allowed by the mode and permissions. For example, in
        /// agri mode with MyData set to Inaccessible and page "OffersPage", the result is
        /// "/NavigationPage/MyTabbedPage?createTab=HomePage&amp;createTab=MarketInformations&amp;createTab=OffersPage&amp;selectedTab=OffersPage".
        /// </summary>
        protected async Task<string> GetTab(string page)
        {
            string tabs = "/NavigationPage/MyTabbedPage?createTab=HomePage";
            // Reloaded so the tabs match the current permissions. With no stored user, only the
            // home tab is created and no tab is selected.
            CurrentUser = await DatabaseService.GetUser();

            if (CurrentUser != null)
            {
                if (!PreferencesHelper.IsModeAgri)
                {
                    if (IsPermissionAllowed(PermissionCode.Market))
                        tabs += "&createTab=MarketInformations";

                    if (IsPermissionAllowed(PermissionCode.SwitchFolder))
                        tabs += "&createTab=FoldersPage";

                    if (IsPermissionAllowed(PermissionCode.Prices))
                        tabs += "&createTab=Prices";
                }
                else
                {
                    if (IsPermissionAllowed(PermissionCode.Market))
                        tabs += "&createTab=MarketInformations";

                    if (IsPermissionAllowed(PermissionCode.MyData))
                        tabs += "&createTab=MyData";

                    if (IsPermissionAllowed(PermissionCode.OfferList))
                        tabs += "&createTab=OffersPage";
                }


                // A null or empty page adds no selectedTab, which leaves the choice of selected
                // tab to the tabbed page.
                if (!string.IsNullOrEmpty(page))
                {
                    tabs += $"&selectedTab={page}";

                    LoggerService.Debug("================> TAB : " + page);
                }
            }

            return tabs;
        }
        #endregion        



    }
}
