using Calnorex.Dorvenia.Dialogs;
using Calnorex.Dorvenia.Commons.Enums;
using System.Collections.Generic;
using System.Linq;
using Calnorex.Dorvenia.Model.BusinessModel;
using Calnorex.Dorvenia.Model.CustomObjects;
using Calnorex.Dorvenia.Model.EntityWrappers;
using Calnorex.Dorvenia.Services.Interfaces;
using System.Threading.Tasks;
using Calnorex.Dorvenia.Model.Entities;
using Rg.Plugins.Popup.Services;
using System.Collections.ObjectModel;
using System;
using Calnorex.Dorvenia.Views.Dialogs;
using Rg.Plugins.Popup.Pages;

namespace Calnorex.Dorvenia.Services
{
    /// <summary>
    /// Each method pushes a popup page and, for the ones with a result, awaits a
    /// TaskCompletionSource that the dialog completes.
    /// </summary>
    public class AlertDialogService : IAlertDialogService
    {
        /// <summary>
        /// Retourne une tâche résolvant un résultat issu du dialog de pointulation
        /// </summary>
        /// <param name="infos">Dictionnaire des contrôles d'informations</param>
        /// <param name="warnings">Dictionnaire des contrôles d'avertissements</param>
        /// <param name="errors">Dictionnaire des contrôles d'erreurs</param>
        /// <returns>Retourne une tâche résolvant un résultat issu du dialog de pointulation</returns>
        public async Task<CeretraceDialogResult> CeretraceAsync(Dictionary<string, string> infos, Dictionary<string, string> warnings, Dictionary<string, string> errors)
        {
            // Prevent error when double-click
            if (!PopupNavigation.Instance.PopupStack.Any(x => x is CeretraceDialog))
            {
                // The dialog receives this TaskCompletionSource and completes it with the user's
                // choice, so the method stays suspended until the dialog sets a result.
                var tcs = new TaskCompletionSource<CeretraceDialogResult>();
                await PopupNavigation.Instance.PushAsync(new CeretraceDialog(infos, warnings, errors, tcs));
                // ConfigureAwait(true) resumes on the captured context, which keeps the caller on
                // the UI thread after the dialog answers.
                return await tcs.Task.ConfigureAwait(true);
            }
            // When a CeretraceDialog is already on the popup stack, a second call resolves to
            // Cancel, as a duplicate ConfirmAsync resolves to false: only the open dialog's caller
            // acts on the user's answer.
            return CeretraceDialogResult.Cancel;
        }

        /// <summary>
        /// Retourne une tâche résolvant un bouléen attestant ou non une confirmation
        /// </summary>
        /// <param name="title">Titre de la confirmation</param>
        /// <param name="subTitle">Sous titre de la confirmation</param>
        /// <param name="message">Message de demande de confirmation</param>
        /// <param name="noText">Texte de refus de confirmation</param>
        /// <param name="yesText">Texte de validation de confirmation</param>
        /// <returns>Retourne une tâche résolvant un bouléen attestant ou non une confirmation</returns>
        public async Task<bool> ConfirmAsync(string title, string subTitle, string message, string noText, string yesText)
        {
            // Prevent error when double-click
            if (!PopupNavigation.Instance.PopupStack.Any(x => x is ConfirmDialog))
            {
                var tcs = new TaskCompletionSource<bool>();
                await PopupNavigation.Instance.PushAsync(new ConfirmDialog(title, subTitle, message, noText, yesText, tcs));
                return await tcs.Task.ConfigureAwait(true);
            }
            // A duplicate call while a ConfirmDialog is open resolves to false, so callers read it
            // as a refusal and must not treat it as a real "no".
            return false;
        }

        /// <summary>
        /// Affiche l'erreur passée en paramètre
        /// </summary>
        /// <param name="title">Titre à afficher</param>
        /// <param name="message">Message à afficher</param>
        /// <param name="closePrevious">Fermeture des popups précédentes ou non</param>
        /// <returns>Code asynchrone</returns>
        public Task AlertError(string title, string message, bool closePrevious = true)
        {
            // The null-conditional makes a null PopupStack compare as false, so nothing is closed
            // in that case.
            if (closePrevious && PopupNavigation.Instance.PopupStack?.Count > 0)
                PopupNavigation.Instance.PopAllAsync(true);

            // This push does not wait for the PopAllAsync started above, so the close and the new
            // error dialog can overlap; the returned task tracks only the push.
            return PopupNavigation.Instance.PushAsync(new ErrorDialog(title, message));
        }

        /// <summary>
        /// Affiche un message de type Toast s'effaçant après une durée de 2 secondes
        /// </summary>
        /// <param name="message">Message à afficher</param>
        /// <returns>Code asynchrone</returns>
        public async Task Toast(string message)
        {
            // Any popup already open is closed first, so the toast is the only popup shown.
            if (PopupNavigation.Instance.PopupStack?.Count > 0)
                await PopupNavigation.Instance.PopAllAsync(true);

            var toast = new MessageToast(message);
            await PopupNavigation.Instance.PushAsync(toast);
            // The toast stays visible for 2000 ms (2 seconds) before being removed.
            await Task.Delay(2000);
            // Only the toast is removed, so a dialog pushed during the 2-second wait stays open.
            if (PopupNavigation.Instance.PopupStack.Contains(toast))
                await PopupNavigation.Instance.RemovePageAsync(toast, true);
        }

        /// <summary>
        /// Retourne une tâche résolvant un objet comprenant les informations de récupération du login de l'utilisateur
        /// </summary>
        /// <returns>Retourne une tâche résolvant un objet comprenant les informations de récupération du login de l'utilisateur</returns>
        public async Task<LoginRecoveryBusinessModel> RecoverLoginAsync()
        {
            // Prevent error when double-click
            if (!PopupNavigation.Instance.PopupStack.Any(x => x is LoginRecoveryDialog))
            {
                // The result model comes entirely from the dialog, which also decides when to
                // complete the task.
                var tcs = new TaskCompletionSource<LoginRecoveryBusinessModel>();
                await PopupNavigation.Instance.PushAsync(new LoginRecoveryDialog(tcs));
                return await tcs.Task.ConfigureAwait(true);
            }
            // A null result means a LoginRecoveryDialog was already open, so callers must handle
            // null.
            return null;
        }

        /// <summary>
        /// Retourne une tâche résolvant un le résultat du choix dans le dialog de picker de liste
        /// </summary>
        /// <param name="alertDialogService">Service de gestion des dialogs/alert</param>
        /// <param name="syncService">Service de synchro (web API uniquement)</param>
        /// <param name="databaseService">Service de gestion de la base de donnée</param>
        /// <param name="referentielName">Nom du référentiel en cours</param>
        /// <param name="title">Titre du dialog</param>
        /// <param name="items">Liste des éléments à afficher pour la recherche</param>
        /// <param name="isMultiSelection">Flag indiquant si la sélection peut être multiple ou non</param>
        /// <param name="isSearchable">Flag indiquant si le picker peut être recherchable par le biais d'une barre de saisie ou non</param>
        /// <param name="isSearchableByApi">Flag indiquant si la recherche doit se faire directement sur la base de données (SQLite) ou via l'API (web)</param>
        /// <param name="idCulture">Id de la culture</param>
        /// <param name="idSousFiliere">Id de la sous filière</param>
        /// <returns>Retourne une tâche résolvant le résultat du choix dans le dialog de picker de liste</returns>
        public async Task<PickerDialogResult> PickerListAsync(IAlertDialogService alertDialogService, ISyncService syncService, IDatabaseService databaseService,
                                                              string referentielName, string title, IEnumerable<PickerListItem> items, bool isMultiSelection,
                                                              bool isSearchable = false, bool isSearchableByApi = false, long? idCulture = null, long? idSousFiliere = null)
        {
            // Prevent error when double-click
            if (!PopupNavigation.Instance.PopupStack.Any(x => x is PickerListDialog))
            {
                // The services and the referentiel name are passed through so the dialog can run
                // its own search, locally or via the API depending on isSearchableByApi.
                var tcs = new TaskCompletionSource<PickerDialogResult>();
                await PopupNavigation.Instance.PushAsync(
                    new PickerListDialog(alertDialogService, syncService, databaseService, referentielName, tcs, title, items, isMultiSelection,
                                         isSearchable, isSearchableByApi, idCulture, idSousFiliere));
                return await tcs.Task.ConfigureAwait(true);
            }
            // Null is returned when a PickerListDialog is already open; callers cannot tell this
            // apart from a dialog that completes with null.
            return null;
        }

        /// <summary>
        /// Retourne une tâche résolvant un le résultat du choix dans le dialog de picker d'entreprises
        /// </summary>
        /// <returns>Retourne une tâche résolvant un le résultat du choix dans le dialog de picker d'entreprises</returns>
        public async Task<long?> PickerCompaniesAsync(ObservableCollection<PickerListItem> items)
        {
            // Prevent error when double-click
            if (!PopupNavigation.Instance.PopupStack.Any(x => x is PickerCompanyDialog))
            {
                // A null company id can come either from the dialog itself or from the
                // duplicate-dialog check below.
                var tcs = new TaskCompletionSource<long?>();
                await PopupNavigation.Instance.PushAsync(new PickerCompanyDialog(tcs, items));
                return await tcs.Task.ConfigureAwait(true);
            }
            // Returned when a PickerCompanyDialog is already on the stack.
            return null;
        }

        /// <summary>
        /// Affiche une dialog d'informations d'entreprise
        /// </summary>
        /// <param name="title">Titre de la boite de dialog</param>
        /// <param name="sites">Liste des sites de l'entreprise</param>
        /// <param name="contacts">Liste des contacts de l'entreprise</param>
        /// <returns>Code asynchrone</returns>
        public async Task CompanyInfosAsync(string title, IEnumerable<SiteEntity> sites, IEnumerable<ContactEntity> contacts)
        {
            // Prevent error when double-click
            if (!PopupNavigation.Instance.PopupStack.Any(x => x is CompanyDetailDialog))
                await PopupNavigation.Instance.PushAsync(new CompanyDetailDialog(title, sites, contacts));
        }

        /// <summary>
        /// Retourne une tâche résolvant un le résultat de l'action choisie dans le dialog de bottom share d'mise à jour des groupes d'offres
        /// </summary>
        /// <param name="item">Item dur lequel utiliser les actions de bottom sheet</param>
        /// <returns>Retourne une tâche résolvant un le résultat de l'action choisie dans le dialog de bottom share d'mise à jour des groupes d'offres</returns>
        public async Task<BottomSheetResult> BottomSheet(OfferGroupItemEntityWrapper item)
        {
            // Unlike the other pickers, this one has no duplicate check: every open popup,
            // including an earlier bottom sheet, is closed before the new one is pushed.
            if (PopupNavigation.Instance.PopupStack?.Count > 0)
                await PopupNavigation.Instance.PopAllAsync(true);

            // The previous bottom sheet's task may never complete if its dialog only completes it
            // on a user action, so an earlier caller can stay waiting.
            var tcs = new TaskCompletionSource<BottomSheetResult>();
            await PopupNavigation.Instance.PushAsync(new BottomSheetDialog(tcs, item));
            return await tcs.Task.ConfigureAwait(true);
        }

        /// <summary>
        /// Retourne une tâche résolvant un le résultat du choix dans le dialog d'authentification de connexion et l'identifiant (ou l'id usager) mis en alias
        /// </summary>
        /// <returns>Retourne une tâche résolvant un le résultat du choix dans le dialog d'authentification de connexion et l'identifiant (ou l'id usager) mis en alias</returns>
        public async Task<Tuple<AuthenticationBottomSheetResult, string>> AuthenticationBottomSheet()
        {
            // Open popups are closed first so the authentication sheet is always shown alone, even
            // over another dialog.
            if (PopupNavigation.Instance.PopupStack?.Count > 0)
                await PopupNavigation.Instance.PopAllAsync(true);

            // The tuple pairs the chosen authentication action with the identifier (or user id)
            // kept as alias.
            var tcs = new TaskCompletionSource<Tuple<AuthenticationBottomSheetResult, string>>();
            await PopupNavigation.Instance.PushAsync(new AuthenticationBottomSheetDialog(tcs));
            return await tcs.Task.ConfigureAwait(true);
        }

        /// <summary>
        /// Retourne une tâche résolvant le résultat de l'action choisie dans le dialog d'ajout de parcelles
        /// </summary>
        /// <param name="syncService">Service de synchro (web API uniquement)</param>
        /// <param name="databaseService">Service de gestion de la base de donnée</param>
        /// <param name="referentielName">Nom du référentiel en cours</param>
        /// <param name="alertDialogService">Service de gestion des dialogs/alert</param>
        /// <returns>Retourne une tâche résolvant le résultat de l'action choisie dans le dialog d'ajout de parcelles</returns>
        public async Task<ParcelleDialogResult> AddParcelleDialogAsync(ISyncService syncService, IDatabaseService databaseService,
                                                                       string referentielName, IAlertDialogService alertDialogService)
        {
            // The same double-click guard as the other dialogs, with null as the duplicate result.
            if (!PopupNavigation.Instance.PopupStack.Any(x => x is ParcelleDialog))
            {
                var tcs = new TaskCompletionSource<ParcelleDialogResult>();
                await PopupNavigation.Instance.PushAsync(new ParcelleDialog(syncService, databaseService, referentielName, alertDialogService, tcs));
                return await tcs.Task.ConfigureAwait(true);
            }
            // Callers get null rather than a ParcelleDialogResult when a ParcelleDialog is already
            // open.
            return null;
        }
    }
}
