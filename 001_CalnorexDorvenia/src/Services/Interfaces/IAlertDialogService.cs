/*
 * Declares the dialog and popup contract used by the app: error alerts, confirmations, toasts,
 * pickers, bottom sheets and company info sheets. Most calls return a task with a typed result,
 * while AlertError, Toast and CompanyInfosAsync return a plain task. The picker and parcelle
 * dialogs are handed the sync, database and dialog services as arguments.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Calnorex.Dorvenia.Commons.Enums;
using Calnorex.Dorvenia.Model.CustomObjects;
using Calnorex.Dorvenia.Model.EntityWrappers;
using Calnorex.Dorvenia.Model.BusinessModel;
using Calnorex.Dorvenia.Model.Entities;
using Rg.Plugins.Popup.Enums;

namespace Calnorex.Dorvenia.Services.Interfaces
{
    public interface IAlertDialogService
    {
        Task AlertError(string title, string message, bool closePrevious = true);

        /// <summary>
        /// Takes three string dictionaries, one per level: infos, warnings and errors.
        /// </summary>
        Task<CeretraceDialogResult> CeretraceAsync(Dictionary<string, string> infos, Dictionary<string, string> warnings, Dictionary<string, string> errors);

        Task<bool> ConfirmAsync(string title, string subTitle, string message, string noText, string yesText);

        Task<LoginRecoveryBusinessModel> RecoverLoginAsync();

        /// <summary>
        /// The search flags default to false, and the culture and idSousFiliere ids default to
        /// null.
        /// </summary>
        Task<PickerDialogResult> PickerListAsync(
            IAlertDialogService alertDialogService,
            ISyncService syncService,
            IDatabaseService databaseService,
            string referentielName,
            string title,
            IEnumerable<PickerListItem> items,
            bool isMultiSelection,
            bool isSearchable = false,
            bool isSearchableByApi = false,
            long? idCulture = null,
            long? idSousFiliere = null);

        Task Toast(string message);

        Task CompanyInfosAsync(string title, IEnumerable<SiteEntity> sites, IEnumerable<ContactEntity> contacts);

        Task<BottomSheetResult> BottomSheet(OfferGroupItemEntityWrapper item);

        /// <summary>
        /// Pairs the sheet's result with a string in a tuple.
        /// </summary>
        Task<Tuple<AuthenticationBottomSheetResult, string>> AuthenticationBottomSheet();

        Task<ParcelleDialogResult> AddParcelleDialogAsync(ISyncService syncService, IDatabaseService databaseService, string referentielName, IAlertDialogService alertDialogService);

        Task<long?> PickerCompaniesAsync(ObservableCollection<PickerListItem> items);
    }
}
