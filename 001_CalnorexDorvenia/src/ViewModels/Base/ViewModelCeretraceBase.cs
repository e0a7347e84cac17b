/*
 * Base view model for one step of a multi-step cérétrace entry form. It shows in Elements the form
 * elements of Ceretrace that belong to _stepNumber. Selecting items in parent elements narrows,
 * and may preselect, the items of child elements, using child associations read from the database.
 * That update runs after Refresh, on the "Refresh" message, and down the chain of associations.
 * Validation checks required fields and then calls the Sync and Finish hooks that subclasses
 * override. GetSource has to run before Refresh, because _associations stays null until then and
 * RefreshAssociations then only applies the FILIERE rule.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Collections.ObjectModel;
using Calnorex.Dorvenia.Model.BusinessModel;
using Calnorex.Dorvenia.Model.DTOs.Down;
using Calnorex.Dorvenia.Model;
using Calnorex.Dorvenia.Commons.Enums;
using Calnorex.Dorvenia.Model.EntityWrappers;
using Calnorex.Dorvenia.Model.CustomObjects;
using Calnorex.Dorvenia.Views.CustomViews.FormViews;
using Newtonsoft.Json;
using Calnorex.Dorvenia.Model.Entities;
using DynamicData;
using Calnorex.Dorvenia.Helpers;
using Xamarin.Forms.Internals;
using Xamarin.Forms;
using Prism.Navigation;
using Calnorex.Dorvenia.Services.Interfaces;
using Calnorex.Dorvenia.Helpers.Interfaces;
using Prism.Commands;
using ReactiveUI;

namespace Calnorex.Dorvenia.ViewModels.Base
{
    public class ViewModelCeretraceBase : ViewModelFormBase
    {
        /// <summary>
        /// The step whose elements Refresh shows. Validation also reads it: on step 2, CanValidate
        /// must be true before anything else runs.
        /// </summary>
        protected int _stepNumber;

        /// <summary>
        /// Parent and child links between form elements and their items. While this is null,
        /// RefreshAssociations skips the association pass.
        /// </summary>
        IEnumerable<CeretraceFormChildAssociationEntity> _associations;
        CeretraceWrapper _ceretrace;
        bool _canValidate;

        ObservableCollection<FormViewWrapper> _elements;

        /// <summary>
        /// Keyed by each wrapper's Id turned into a string.
        /// </summary>
        protected readonly SourceCache<FormViewWrapper, string> _cache
               = new SourceCache<FormViewWrapper, string>(x => x.Id.ToString());

        int _ceretraceYear;

        public ViewModelCeretraceBase(
            INavigationService navigationService,
            IAlertDialogService alertDialogService,
            IDatabaseService databaseService,
            PageUpX.Core.Log.IPuxLogger puxLogger,
            IRequestService requestService,
            ISyncService syncService,
            IPreferencesHelper preferencesHelper)
            : base(navigationService, alertDialogService, databaseService, puxLogger, requestService, syncService, preferencesHelper)
        {
            Title = "Saisir un cérétrace";

            OpenProductPickerCommand = new DelegateCommand<object[]>(async (object[] items) => await ExecuteOpenProductPickerCommand(items));
            OnAddParcelleCommand = new DelegateCommand<FormViewWrapper>(async (FormViewWrapper item) => await ExecuteOnAddParcelleCommand(item));
            OnCancelCommand = new DelegateCommand(async () => await ExecuteOnCancelCommand());
            OnValidateCommand = new DelegateCommand<string>(async (isConfirmation) => await ExecuteOnValidateCommand(isConfirmation));

            // Unsubscribing first means this instance holds at most one handler for the message.
            MessagingCenter.Unsubscribe<string, IEnumerable<long>>(this, "Refresh");
            // The message sender is the parent element's Id string and the payload is that
            // parent's selected item ids. Errors are logged, and IsBusy is cleared in the finally.
            MessagingCenter.Subscribe<string, IEnumerable<long>>(this, "Refresh",
                async (parentFormElementId, parentFormElementItemIds) =>
                {
                    try
                    {
                        IsBusy = true;
                        await RefreshAssociations(parentFormElementId, parentFormElementItemIds);
                    }
                    catch (Exception e)
                    {
                        LoggerService.Error(null,e);
                    }
                    finally
                    {
                        IsBusy = false;
                    }
                });

            MessagingCenter.Unsubscribe<IEnumerable<ReferenceAgriEntity>>(this, "AddCommunes");
            MessagingCenter.Subscribe<IEnumerable<ReferenceAgriEntity>>(this, "AddCommunes",
                async (communes) =>
                {
                    try
                    {
                        IsBusy = true;
                        // If no element has the Id "COMMUNE", the message changes nothing.
                        var element = Elements.FirstOrDefault(x => x.Id.ToString() == "COMMUNE");
                        if (element != null)
                            element.Items.AddRange(communes.Select(x => new FormViewItemWrapper(element.Id, x)));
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

        public CeretraceWrapper Ceretrace
        {
            get => _ceretrace;
            set => this.RaiseAndSetIfChanged(ref _ceretrace, value);
        }

        public bool CanValidate
        {
            get => _canValidate;
            set => this.RaiseAndSetIfChanged(ref _canValidate, value);
        }

        public ObservableCollection<FormViewWrapper> Elements
        {
            get => _elements;
            set => this.RaiseAndSetIfChanged(ref _elements, value);
        }

        public int CeretraceYear
        {
            get => _ceretraceYear;
            set
            {
                // The year goes into preferences as well, so TryToUpdate's call to LoadBL uses it.
                // Ceretrace must already be set, because its HarvestYear is written before the
                // change is raised.
                PreferencesHelper.CeretraceHarvestYear = value;
                Ceretrace.HarvestYear = value;
                this.RaiseAndSetIfChanged(ref _ceretraceYear, value);
            }
        }

        #region Commands      

        public DelegateCommand<FormViewWrapper> OnAddParcelleCommand { get; private set; }

        async Task ExecuteOnAddParcelleCommand(FormViewWrapper param)
        {
            // A second tap while the dialog is open returns at once and leaves IsBusy as the
            // running call set it.
            if (IsBusy) return;
            try
            {
                IsBusy = true;
                var result = await AlertDialogService.AddParcelleDialogAsync(_syncService, DatabaseService, AgriReferenceType.Commune.ToString(), AlertDialogService);
                // A null result leaves the element's items unchanged.
                if (result != null)
                {
                    // The item value is JSON holding the parcel name and the commune's CalnorexId.
                    param.Items.Add(new FormViewItemWrapper(param.Id,
                        result.Name,
                        JsonConvert.SerializeObject(new { name = result.Name, id = result.Commune.CalnorexId })));

                    // The whole item list, including the new parcel, is passed back, as
                    // RefreshAssociations does after it changes items.
                    SetCustomViewSelectedItems(param, param.Items);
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

        public DelegateCommand<object[]> OpenProductPickerCommand { get; private set; }

        protected async Task ExecuteOpenProductPickerCommand(object[] param)
        {
            if (IsBusy) return;
            try
            {
                IsBusy = true;

                // The command parameter must be [element, item] in that order. Any other shape
                // throws, and the catch below logs it.
                var param0 = (FormViewWrapper)param[0];
                var param1 = (FormViewItemWrapper)param[1];
                var products = await DatabaseService.GetProductReferences();
                // Only products whose Type equals the item's SubTitle are offered, sorted by
                // Position, with the current ProductId preselected.
                var items = products.Where(x => x.Type == param1.SubTitle)
                    .OrderBy(x => x.Position)
                    .Select(x => new PickerListItem(x, x.CalnorexId == param1.ProductId));

                var result = await AlertDialogService.PickerListAsync(AlertDialogService, _syncService,
                    DatabaseService, param0.ReferentielName, param1.Title,
                        items, param0.IsMultiSelectionPicker, param0.IsSearchablePicker, param0.IsSearchableByApi);

                // A null or empty result leaves the product as it was. A non-empty list with
                // nothing selected clears it. For multi-selection pickers only the first selected
                // entry is kept.
                if (result?.PickerItems?.Any() == true)
                {
                    if (result.PickerItems.Any(x => x.IsSelected))
                    {
                        var item = result.PickerItems.First(x => x.IsSelected);

                        param1.Product = item.Text;
                        param1.ProductId = item.Id;
                    }
                    else
                    {
                        param1.Product = string.Empty;
                        param1.ProductId = null;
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

        public DelegateCommand OnCancelCommand { get; private set; }

        async Task ExecuteOnCancelCommand()
        {
            if (IsBusy) return;
            try
            {
                IsBusy = true;

                var result = await AlertDialogService.ConfirmAsync("Annulation", null, "Êtes-vous sûr de vouloir annuler la saisie de votre bordereau ?", "Non", "Oui");
                // Only a true answer navigates back. GoBack does nothing unless a subclass
                // overrides it.
                if (result)
                    await GoBack();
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

        public DelegateCommand<string> OnValidateCommand { get; private set; }

        public async Task ExecuteOnValidateCommand(string isConfirmation)
        {
            // A "true" argument marks the re-entry from GetMessages after the user confirms;
            // it arrives while IsBusy is still set by the outer validation, so the busy check
            // is skipped for it. A tap dropped here returns before the finally, so it leaves
            // the running validation's IsBusy set.
            if (IsBusy && isConfirmation != "true") return;
            try
            {
                // Returning here still runs the finally, which sets IsBusy to false.
                if (_stepNumber == 2 && !CanValidate)
                {
                    await AlertDialogService.Toast("Faire délifer la page jusqu'en bas pour pouvoir valider.");
                    return;
                }

                IsBusy = true;

                // Each required field left empty is flagged, so the view can mark it alongside
                // this alert.
                if (!IsDynamicFormCompleted())
                {
                    await AlertDialogService.AlertError("Erreur", "Veuillez compléter l’ensemble des champs obligatoires.", true);
                    return;
                }

                // Sync gets true only on the confirmation re-entry from GetMessages. Finish runs
                // only when Sync reports success.
                var res = await Sync(isConfirmation == "true");

                if (res)
                    await Finish();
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

        #endregion

        protected virtual async Task GetSource()
        {
            // ConfigureAwait(true) resumes on the captured context, so Refresh can assign the
            // bound Elements collection.
            _associations = await DatabaseService.GetChildAssociations().ConfigureAwait(true);

            await Refresh();
        }

        protected virtual async Task Refresh()
        {
            // If Ceretrace is null or has no elements for this step, the error alert is shown and
            // Elements keeps its previous value.
            if (Ceretrace?.Elements?.Any(x => x.StepNumber == _stepNumber) == true)
            {
                Elements = new ObservableCollection<FormViewWrapper>(Ceretrace.Elements.Where(x => x.StepNumber == _stepNumber).OrderBy(x => x.Position));
                await Task.Delay(250);

                if (Elements.Any(x => x.StepNumber == _stepNumber && x.SelectedItems?.Any() == true))
                {
                    // Elements with at least one selected item that carries an Id push their
                    // selections to their children. They run in Position order, and each one is
                    // awaited before the next, so an earlier parent's effect is in place before a
                    // later one runs.
                    foreach (var element in Elements.Where(x => x.StepNumber == _stepNumber && x.SelectedItems?.Any(item => item.Id != null) == true).OrderBy(x => x.Position))
                    {
                        if (element.SelectedItems?.Any(x => x.Id != null) == true)
                        {
                            await RefreshAssociations(element.Id.ToString(), element.SelectedItems.Where(x => x.Id != null).Select(x => x.Id.Value));
                        }
                    }
                }
            }
            else
            {
                await AlertDialogService.AlertError("Erreur", "Une erreur est survenue lors de la récupération des données", true);
            }
        }

        /// <summary>
        /// For each child of the given parent, an item stays enabled only if an association links
        /// it to one of the parent item ids. For example, with parent ids {3}, child item 10 stays
        /// enabled if there is an association (parent item 3, child item 10), and child item 11 is
        /// disabled if it has none.
        /// </summary>
        private async Task RefreshAssociations(string parentFormElementId, IEnumerable<long> parentFormElementItemIds)
        {
            var childAssociationsForElement = _associations?.Where(x => x.ParentFormElementId == parentFormElementId);

            if (childAssociationsForElement?.Any() == true)
            {
                // The children of one parent are updated together through Task.WhenAll, and each
                // may recurse into its own children.
                await Task.WhenAll(Elements.Where(x => childAssociationsForElement.Select(a => a.ChildFormElementId).Contains(x.Id)).Select(async (element) =>
                {
                    LoggerService.Info("Mise à jour des associations " + parentFormElementId);
                    // All with a lambda that always returns true serves as a loop over every item.
                    element.Items.All(item =>
                    {
                        var ca = childAssociationsForElement.FirstOrDefault(x => x.ChildFormElementItemId == item.Id && parentFormElementItemIds?.Contains(x.ParentFormElementItemId) == true);
                        // Items of CULTURE are never disabled here; only the FILIERE block below
                        // changes them. This pass only ever sets IsSelected to true and never
                        // clears a selection.
                        if (element.Id.ToString() != "CULTURE")
                            item.IsDisabled = ca == null;
                        if (ca != null && ca.IsDefaultValue)
                            item.IsSelected = true;

                        return true;
                    });

                    SetCustomViewSelectedItems(element, element.Items);

                    // If the child is itself a parent, its current selection is passed on. When it
                    // has no selected items, every item of its own children, except CULTURE items,
                    // ends up disabled.
                    if (_associations?.Where(x => x.ParentFormElementId == element.Id.ToString())?.Any() == true)
                    {
                        await RefreshAssociations(element.Id.ToString(),
                            element.SelectedItems?.Where(x => x.Id != null).Select(x => x.Id.Value));
                    }

                    return element;
                }));
            }

            // A CULTURE item is enabled when any item with the same Title has a FiliereId among
            // the selected ids, with a null FiliereId read as 0. For example, "Blé" with FiliereId
            // 1 and "Blé" with FiliereId 2 are both enabled when filière 2 is selected. Here the
            // id list must not be null, or Contains throws.
            if (parentFormElementId == "FILIERE")
            {
                Elements.Where(x => x.Id.ToString() == "CULTURE")
                                .All(element =>
                                {
                                    element.Items.All(item =>
                                    {
                                        item.IsDisabled = element.Items.FirstOrDefault(x => x.Title == item.Title && parentFormElementItemIds.Contains(x.FiliereId.GetValueOrDefault())) == null;

                                        return true;
                                    });

                                    SetCustomViewSelectedItems(element, element.Items);

                                    return true;
                                });
            }
        }

        /// <summary>
        /// GoBack, Sync and Finish are hooks for subclasses. The base versions do no work, and Sync
        /// reports success.
        /// </summary>
        protected virtual async Task GoBack()
        {
            await Task.CompletedTask;
        }

        protected virtual async Task<bool> Sync(bool isConfirmation)
        {
            await Task.CompletedTask;

            return true;
        }

        protected async Task TryToUpdate()
        {
            // The harvest year comes from preferences, which the CeretraceYear setter keeps up to
            // date.
            var result = await _syncService.LoadBL(PreferencesHelper.CeretraceHarvestYear);

            if (result?.Informations?.Any() == true
                || result?.Warnings?.Any() == true
                || result?.Errors?.Any() == true)
            {
                // The answer to the dialog is not used: GetSource reloads the data in every case.
                await AlertDialogService.CeretraceAsync(result?.Informations, result?.Warnings, result?.Errors);
            }

            await GetSource();
        }

        protected async Task<bool> GetMessages(DataResult<CeretraceDownDto> result)
        {
            // With no messages at all, the caller goes on as if the user had accepted.
            if (result?.Informations?.Any() == true
                || result?.Warnings?.Any() == true
                || result?.Errors?.Any() == true)
            {
                var res = await AlertDialogService.CeretraceAsync(result?.Informations, result?.Warnings, result?.Errors);
                switch (res)
                {
                    case CeretraceDialogResult.Cancel:
                    case CeretraceDialogResult.KO:
                        return false;
                    case CeretraceDialogResult.OK:
                        return true;
                    // Confirm runs validation again in confirmation mode, and that nested run does
                    // its own Sync and Finish. It returns false so the caller does not continue as
                    // well. Any value not listed falls out of the switch and returns true.
                    case CeretraceDialogResult.Confirm:
                        await ExecuteOnValidateCommand("true");
                        return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Flags each required field left empty; a field filled since the last attempt is
        /// cleared first, as the other forms do.
        /// </summary>
        bool IsDynamicFormCompleted()
        {
            // When no element is required, no flag is reset, so a flag left on an optional element
            // still makes the result false.
            if (Elements?.Any(x => x.IsRequired) == true)
            {
                Elements.Where(x => x.IsRequired).ForEach(x =>
                   {
                       x.IsMissing = false;

                       switch (x.CustomView)
                       {
                           case DesinsectisationView s:
                               // One item with dose, date and product all filled is enough. For
                               // the list-based views, an element with no items is never flagged.
                               if (x.Items?.Any() == true && !x.Items.Any(item => !string.IsNullOrEmpty(item.Dose) && item.Date != null && !string.IsNullOrEmpty(item.Product)))
                                   x.IsMissing = true;
                               break;
                           case ParcelleView s:
                               if (x.Items?.Any() == true && x.Items.All(item => !item.IsSelected))
                                   x.IsMissing = true;
                               break;
                           case ToogleListView s:
                               if (x.Items?.Any() == true && x.Items.All(item => !item.IsSelected))
                                   x.IsMissing = true;
                               break;
                           case PickerView s:
                               if (x.Items?.Any() == true && x.Items.All(item => !item.IsSelected))
                                   x.IsMissing = true;
                               break;
                           case DatePickerView s:
                               // Date pickers check the element's own Date, not its items.
                               if (x.Date == null)
                                   x.IsMissing = true;
                               break;
                           case EntryFreeView _:
                           case EntryNumericView _:
                               // A null or empty text marks a free or numeric entry as missing.
                               if (string.IsNullOrEmpty(x.EntryValue))
                                   x.IsMissing = true;
                               break;
                           // Any other kind of view is never flagged.
                           default:
                               break;
                       }
                   });
            }

            // A null Elements counts as complete.
            return Elements?.Any(x => x.IsMissing) != true;
        }

        #region overrides

        protected virtual async Task Finish()
        {
            await Task.CompletedTask;
        }

        #endregion
    }
}
