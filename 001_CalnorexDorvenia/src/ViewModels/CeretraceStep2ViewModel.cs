/*
 * Drives step 2 of the Ceretrace form. On navigation it takes the wrapper passed under "BL",
 * reloads it from the local database and then lets the base class build its source. Before the
 * VARIETE or PARCELLE picker opens, it stores the culture and sous-filière ids chosen earlier into
 * _idCulture and _idSousFiliere. Sync sends the form through the request service, then either
 * saves the result locally, queues it for a deferred send or reports the error. GoBack and Finish
 * both navigate two levels up.
 */
using Calnorex.Dorvenia.Model.EntityWrappers;
using Calnorex.Dorvenia.Services.Interfaces;
using Calnorex.Dorvenia.ViewModels.Base;
using Calnorex.Dorvenia.Views.CustomViews.FormViews;
using PageUpX.Core.Log;
using Prism.Commands;
using System;
using System.Linq;
using System.Threading.Tasks;
using Calnorex.Dorvenia.Helpers.Interfaces;
using Calnorex.Dorvenia.Model.DTOs.Down;
using Prism.Navigation;

namespace Calnorex.Dorvenia.ViewModels
{
    public class CeretraceStep2ViewModel : ViewModelCeretraceBase
    {
        private IDataTransferStackService _dataTransferStackService;

        public CeretraceStep2ViewModel(INavigationService navigationService,
                                       IAlertDialogService alertDialogService,
                                       IDatabaseService databaseService,
                                       IPuxLogger puxLogger,
                                       IRequestService requestService,
                                       ISyncService syncService,
                                       IDataTransferStackService dataTransferStackService,
                                       IPreferencesHelper preferencesHelper)
            : base(navigationService, alertDialogService, databaseService, puxLogger, requestService, syncService, preferencesHelper)
        {
            // _stepNumber is passed to SendBL and GetCeretraceStackEntity, so every request from
            // this page is tagged as step 2.
            _stepNumber = 2;
            _dataTransferStackService = dataTransferStackService;
            CanValidate = false;
        }

        protected override async Task OnNavigatedToAsync(INavigationParameters parameters)
        {
            await base.OnNavigatedToAsync(parameters);
            // Any exception from the cast or from GetSource is logged rather than thrown, and the
            // finally block always clears IsBusy.
            try
            {
                IsBusy = true;
                Ceretrace = parameters["BL"] as CeretraceWrapper;
                await GetSource();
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

        protected override Task ExecuteOpenPickerCommand(object[] param)
        {
            // Both picker ids refresh the two stored ids just before the base opens the picker, so
            // the picker sees the current FILIERE, CULTURE and SOUSFILIERE choices.
            if (((FormViewWrapper)param[0]).Id.ToString() == "VARIETE" || ((FormViewWrapper)param[0]).Id.ToString() == "PARCELLE")
            {
                GetSelectedCulture();
                GetSelectedSousFiliere();
            }

            return base.ExecuteOpenPickerCommand(param);
        }

        protected override async Task GetSource()
        {
            // The wrapper is replaced by its database copy before base.GetSource runs, so the base
            // builds its source from the stored state.
            Ceretrace = await DatabaseService.GetCeretraceWrapper(Ceretrace);
            await base.GetSource();
        }

        protected override async Task GoBack()
        {
            await NavigationService.NavigateAsync("../../");
        }

        protected override async Task<bool> Sync(bool isConfirmation)
        {
            bool result;

            var bl = await _requestService.SendBL(_stepNumber, Ceretrace, isConfirmation);
            // Any result other than Success or ApiError takes this branch. A null bl also lands
            // here, because both null-conditional comparisons are then unequal.
            if (bl?.ApiResult != Commons.Enums.ApiResult.Success && bl?.ApiResult != Commons.Enums.ApiResult.ApiError)
            {
                await DatabaseService.SaveCeretrace(Ceretrace);

                // When deferral is allowed, the form is queued on the transfer stack if an entity
                // is built, and true is returned, just as for a successful send.
                if (Ceretrace.DefferedAvailable)
                {
                    var dataTransferStackItemEntity = _requestService.GetCeretraceStackEntity(_stepNumber, Ceretrace, isConfirmation);
                    if (dataTransferStackItemEntity != null)
                        await _dataTransferStackService.AddDataTransferStackItemEntity(dataTransferStackItemEntity);

                    await AlertDialogService.AlertError("Information", "Votre formulaire a bien été pris en compte et sera envoyé ultérieurement.",true);
                    result = true;
                }
                else
                {
                    if (bl?.ApiResult == Commons.Enums.ApiResult.NoInternet)
                        AlertDialogService.AlertError("Erreur", "Votre connexion internet ne vous permet pas d'envoyer le formulaire.",
                            true);
                    else 
                        await AlertDialogService.AlertError("Erreur", "Une erreur s'est produite lors de l'envoi du formulaire.", true);

                    result = false;
                }
            }
            else
            {
                // For Success or ApiError, the result depends only on GetMessages, and the form is
                // saved only when GetMessages returns true.
                var sucessGetMessages = await GetMessages(bl);
                if (sucessGetMessages)
                {
                    await DatabaseService.SaveCeretrace(Ceretrace);
                }

                // Parcel references are reloaded whenever any ParcelleView item still has a null
                // Id, whether or not the messages succeeded.
                if (Ceretrace.Elements.Any(x => x.CustomView is ParcelleView && x.Items?.Any(item => item.Id == null) == true))
                {
                    await _syncService.LoadAgriParcelleReferences(string.Empty);
                }
                result = sucessGetMessages;
            }
            return result;
        }

        protected override async Task Finish()
        {
            await NavigationService.NavigateAsync("../../");
        }

        private void GetSelectedCulture()
        {
            // The culture is matched by title and filière, not by the selected item alone. For
            // example, if title "X" is listed under filière 1 and filière 2 and filière 2 is
            // selected, the id of the entry with FiliereId 2 is kept.
            var selectedFiliereId = Ceretrace.Elements.FirstOrDefault(t => t.Id.ToString() == "FILIERE")?.SelectedItems?.FirstOrDefault()?.Id;
            var selectedCultureName = Ceretrace.Elements.FirstOrDefault(t => t.Id.ToString() == "CULTURE").Items?.FirstOrDefault(y => y.IsSelected)?.Title;
            _idCulture = Ceretrace.Elements.FirstOrDefault(t => t.Id.ToString() == "CULTURE").Items?.FirstOrDefault(y => y.Title == selectedCultureName && y.FiliereId == selectedFiliereId)?.Id;
        }

        private void GetSelectedSousFiliere()
        {
            // The result is null when there is no SOUSFILIERE element or nothing is selected in
            // it.
            _idSousFiliere = Ceretrace.Elements.FirstOrDefault(t => t.Id.ToString() == "SOUSFILIERE")?.SelectedItems?.FirstOrDefault()?.Id;
        }
    }
}
