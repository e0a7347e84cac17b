/*
 * View model for step one of the Ceretrace flow, which loads the stored wrapper, sends it to the
 * server and moves on to the second form. On first navigation it sets add-user visibility from a
 * permission, links later harvest-year changes to a reference reload, and calls TryToUpdate.
 * GetSource fills the wrapper and records the starting year, and Refresh records a serialized
 * snapshot. Sync compares both records with the current state to decide how to handle a failed
 * send.
 */
using System;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Calnorex.Dorvenia.Commons.Enums;
using Calnorex.Dorvenia.Helpers;
using Calnorex.Dorvenia.Helpers.Interfaces;
using Calnorex.Dorvenia.Model.EntityWrappers;
using Calnorex.Dorvenia.Services.Interfaces;
using Calnorex.Dorvenia.ViewModels.Base;
using PageUpX.Core.Log;
using Prism.Commands;
using Prism.Navigation;
using ReactiveUI;
using Xamarin.Essentials;

namespace Calnorex.Dorvenia.ViewModels
{
    public class CeretraceStep1ViewModel : ViewModelCeretraceBase
    {
        /// <summary>
        /// Harvest year as loaded in GetSource; Sync compares it with CeretraceYear to tell whether
        /// the user changed the year.
        /// </summary>
        private int _initialHarvestYear;
        /// <summary>
        /// Serialized snapshot of the wrapper, retaken after each Refresh; Sync compares it with
        /// the current wrapper to detect edits.
        /// </summary>
        private string _initialWrapper;
        private bool _isLoadingFinished;
        private bool _isAddUserVisible;

        public CeretraceStep1ViewModel(
            INavigationService navigationService,
            IAlertDialogService alertDialogService,
            IDatabaseService databaseService,
            IPuxLogger puxLogger,
            IRequestService requestService,
            ISyncService syncService,
            IPreferencesHelper preferencesHelper) : base(navigationService, alertDialogService, databaseService, puxLogger, requestService, syncService, preferencesHelper)
        {
            // Step number sent with the wrapper by SendBL in Sync.
            _stepNumber = 1;

            OnYearCommand = new DelegateCommand(async () => await ExecuteOnYearCommand());
            AddUserCommand = new DelegateCommand(async () => await ExecuteAddUserCommand());
        }

        protected override async Task OnNavigatedToAsync(INavigationParameters parameters)
        {
            await base.OnNavigatedToAsync(parameters);

            try
            {
                IsBusy = true;

                // Runs on every arrival, including back navigation, so the button follows the
                // current permission.
                IsAddUserVisible = IsPermissionAllowed(PermissionCode.CeretraceUser);

                // The subscription is made only on new navigation; repeating it on back navigation
                // would add another subscription and run the command once more per year change.
                if (parameters.GetNavigationMode() == NavigationMode.New)
                {
                    // WhenAnyValue emits the current year on subscribe; Skip(1) drops it so only
                    // later changes trigger the reload.
                    this.WhenAnyValue(x => x.CeretraceYear).Skip(1)
                        .InvokeCommand(OnYearCommand);

                    await TryToUpdate();
                }
            }
            catch (Exception ex)
            {
                LoggerService.Error(null, ex);
            }
            finally
            {
                IsLoadingFinished = true;
                IsBusy = false;
            }
        }

        public bool IsLoadingFinished
        {
            get => _isLoadingFinished;
            set => this.RaiseAndSetIfChanged(ref _isLoadingFinished, value);
        }

        public bool IsAddUserVisible
        {
            get => _isAddUserVisible;
            set => this.RaiseAndSetIfChanged(ref _isAddUserVisible, value);
        }

        #region Commands

        public DelegateCommand OnYearCommand { private set; get; }

        protected async Task ExecuteOnYearCommand()
        {
            // Ignores the call while another operation holds IsBusy, which includes year changes
            // made during OnNavigatedToAsync.
            if (IsBusy)
            {
                return;
            }
            try
            {
                IsBusy = true;

                _syncService.LoadAgriParcelleReferences(string.Empty);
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

        public DelegateCommand AddUserCommand { private set; get; }

        protected async Task ExecuteAddUserCommand()
        {
            if (IsBusy)
            {
                return;
            }
            try
            {
                IsBusy = true;

                // IsBusy stays true for the whole navigation, so repeated taps are ignored.
                await NavigationService.NavigateAsync("CeretraceFormUser");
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

        protected override async Task GetSource()
        {
            Ceretrace = await DatabaseService.GetCeretraceWrapper();

            // A year of 0 means none was stored, so the wrapper takes the year saved in
            // preferences.
            if (Ceretrace.HarvestYear == 0)
                Ceretrace.HarvestYear = PreferencesHelper.CeretraceHarvestYear;

            CeretraceYear = Ceretrace.HarvestYear;
            _initialHarvestYear = CeretraceYear;

            await base.GetSource();
        }

        protected override async Task Refresh()
        {
            await base.Refresh();
            // The snapshot is taken after the base refresh so it matches the refreshed wrapper.
            _initialWrapper = CeretraceHelper.GetSerializeWrapper(Ceretrace);
        }

        protected override async Task GoBack()
        {
            await NavigationService.GoBackAsync();
        }

        protected override async Task<bool> Sync(bool isConfirmation)
        {
            var result =
                await _requestService.SendBL(_stepNumber, Ceretrace, isConfirmation);

            // Success and ApiError both go on to save and read messages; anything else goes to the
            // fallback. A null result also falls back, since result?.ApiResult is then null and
            // differs from both values.
            if (result?.ApiResult != ApiResult.Success && result?.ApiResult != ApiResult.ApiError)
            {
                // With the same year and unchanged values there is nothing to lose, so the step
                // counts as passed.
                if (_initialHarvestYear == CeretraceYear && CeretraceHelper.IsSameCeretraceValues(_initialWrapper, Ceretrace))
                    return true;

                // Try to get previous ceretrace wrapper
                var previousCeretrace = await DatabaseService.GetPreviousCeretraceWithValuesIfExists(Ceretrace);

                // A previous stored wrapper replaces the current one and the step counts as
                // passed.
                if (previousCeretrace != null)
                {
                    Ceretrace = previousCeretrace;

                    _initialWrapper = CeretraceHelper.GetSerializeWrapper(Ceretrace);
                    await Refresh();

                    return true;
                }

                // With no usable fallback, the alert text depends on whether there is internet
                // access, and the step fails.
                if (Connectivity.NetworkAccess != NetworkAccess.Internet)
                {
                    await AlertDialogService.AlertError("Erreur", "Votre connexion internet ne vous permet pas de mettre à jour les données.", true);
                }
                else
                {
                    await AlertDialogService.AlertError("Erreur", "Une erreur est survenue.", true);
                }

                return false;
            }

            // The second part is stored only when the response carries a result, keyed by harvest
            // year and identifier.
            if (result?.Result != null)
                await DatabaseService.SetCeretraceSecondPart(Ceretrace.HarvestYear, Ceretrace.CalnorexId, result?.Result);

            return await GetMessages(result);
        }

        protected override async Task Finish()
        {
            // The wrapper is passed to the next page under the key "BL".
            var navParams = new NavigationParameters
            {
                {"BL", Ceretrace}
            };
            await NavigationService.NavigateAsync("BLFormStep2Page", navParams);
        }
    }
}
