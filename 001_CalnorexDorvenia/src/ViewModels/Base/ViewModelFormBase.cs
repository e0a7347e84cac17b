/*
 * Base view model for form screens that reacts to taps in form views by changing the selection and
 * visibility of FormViewItemWrapper items inside a FormViewWrapper. Every command shares the
 * IsBusy flag, so only one runs at a time. Selection changes are copied into the parent's custom
 * view through SetCustomViewSelectedItems, and then the virtual Calculate hook runs. The picker
 * and toggle commands broadcast the selected ids over MessagingCenter, using the parent id as the
 * sender. _idCulture and _idSousFiliere are passed to the picker dialog.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Calnorex.Dorvenia.Helpers.Interfaces;
using Calnorex.Dorvenia.Model.CustomObjects;
using Calnorex.Dorvenia.Model.EntityWrappers;
using Calnorex.Dorvenia.Model.Entities.Interfaces;
using Calnorex.Dorvenia.Services.Interfaces;
using Calnorex.Dorvenia.Views.CustomViews.FormViews;
using Prism.Commands;
using Prism.Navigation;
using PageUpX.Core.Log;
using Xamarin.Forms;

namespace Calnorex.Dorvenia.ViewModels.Base
{
    public class ViewModelFormBase : ViewModelBase
    {

        protected readonly ISyncService _syncService;
        protected readonly IRequestService _requestService;
        /// <summary>
        /// Compared with each item's CultureId to flag it as secondary in the picker. If this is
        /// null, any item that has a culture id counts as secondary.
        /// </summary>
        protected long? _idCulture;
        protected long? _idSousFiliere;
        public ViewModelFormBase(INavigationService navigationService,
                                 IAlertDialogService alertDialogService,
                                 IDatabaseService databaseService,
                                 IPuxLogger puxLogger,
                                 IRequestService requestService,
                                 ISyncService syncService,
                                 IPreferencesHelper preferencesHelper) : base(navigationService,
                                                                                alertDialogService,
                                                                                databaseService,
                                                                                puxLogger,
                                                                                preferencesHelper)
        {
            _requestService = requestService;
            _syncService = syncService;

            // Each command takes an object array supplied by the view. Every handler catches and
            // logs its own exceptions, so a bad cast or a failed dialog never leaves the awaiting
            // lambda.
            RemoveItemPickerCommand = new DelegateCommand<object[]>(async (items) => await ExecuteRemoveItemPickerCommand(items));
            OpenPickerCommand = new DelegateCommand<object[]>(async (items) => await ExecuteOpenPickerCommand(items));
            SelectedToogleCommand = new DelegateCommand<object[]>(async (items) => await ExecuteSelectedToogleCommand(items));
            SeeMoreToogleCommand = new DelegateCommand<FormViewWrapper>(async (items) => await ExecuteSeeMoreToogleCommand(items));

        }
       
        #region Commands
        public DelegateCommand<object[]> RemoveItemPickerCommand { get; private set; }
        /// <summary>
        /// Expects param as [tapped item, the collection it belongs to, parent form]. A different
        /// order makes a cast throw, and the exception is logged.
        /// </summary>
        private async Task ExecuteRemoveItemPickerCommand(object[] param)
        {
            if (IsBusy) return;
            try
            {
                // The IsBusy guard drops taps made while another command runs. A call rejected by
                // the guard returns before its finally, so only the running command clears IsBusy.
                if (!IsBusy)
                {
                    IsBusy = true;
                    var item = (FormViewItemWrapper) param[0];
                    var items = (ObservableCollection<FormViewItemWrapper>) param[1];
                    var parent = (FormViewWrapper) param[2];

                    // The item is deselected first, so rebuilding the view's selected items from
                    // the collection drops it. Calculate then runs on the updated selection.
                    item.IsSelected = false;

                    SetCustomViewSelectedItems(parent, items);

                    Calculate();
                }
            }
            catch (Exception exception)
            {
                LoggerService.Error(ex: exception);
            }
            finally
            {
                IsBusy = false;
            }

        }

        public DelegateCommand<object[]> OpenPickerCommand { get; private set; }
        /// <summary>
        /// Expects param[0] to be the parent form. The picker is offered only enabled items that
        /// have an Id, ordered by Position. Items created inside the dialog come back in
        /// PickerNewItems and are merged into parent.Items before the returned selection is
        /// applied.
        /// </summary>
        protected virtual async Task ExecuteOpenPickerCommand(object[] param)
        {
            if (IsBusy) return;
            try
            {
                if (!IsBusy)
                {
                    IsBusy = true;

                    var parent = (FormViewWrapper) param[0];

                    var allItems = parent.Items;

                    var response = await AlertDialogService.PickerListAsync(AlertDialogService,
                                                                            _syncService,
                                                                            DatabaseService,
                                                                            parent.ReferentielName,
                                                                            parent.Title,
                                                                            allItems.Where(x => !x.IsDisabled && x.Id.HasValue).OrderBy(x => x.Position).Select(x => new PickerListItem(x, x.CultureId == null ? x.IsSecondary : x.CultureId != _idCulture)),
                                                                            parent.IsMultiSelectionPicker,
                                                                            parent.IsSearchablePicker,
                                                                            parent.IsSearchableByApi,
                                                                            _idCulture,
                                                                            _idSousFiliere);

                    // This query is lazy. It is evaluated again for each item in the selection
                    // loop below.
                    var selectedItems = response.PickerItems?.Where(y => y.IsSelected);

                    if (response?.PickerNewItems != null && response.PickerNewItems.Any())
                    {
                        IEnumerable<FormViewItemWrapper> results = null;
                        IEnumerable<FormViewItemWrapper> wrappers = null;
                        // The runtime type of the first new item chooses the wrapper constructor,
                        // and every new item is cast to that same type.
                        var pickerItem = response.PickerNewItems.First();

                        switch (pickerItem)
                        {
                            case IReferenceEntity _:
                                wrappers = response.PickerNewItems.Select(x => new FormViewItemWrapper(parent.Id, (IReferenceEntity) x));
                                // Existing items whose Id matches a new one are replaced. For
                                // example, existing ids {1,2,3} and new ids {3,4} give 1, 2, then
                                // the new wrappers 3 and 4.
                                results = allItems.Where(x => !wrappers.Select(w => w.Id).Contains(x.Id)).Union(wrappers);
                                break;
                            case IReferenceAgriEntity _:
                                wrappers = response.PickerNewItems.Select(x => new FormViewItemWrapper(parent.Id, (IReferenceAgriEntity) x));
                                results = allItems.Where(x => !wrappers.Select(w => w.Id).Contains(x.Id)).Union(wrappers);
                                break;
                            case IReferenceAgriParcelleEntity _:
                                wrappers = response.PickerNewItems.Select(x => new FormViewItemWrapper(parent.Id, (IReferenceAgriParcelleEntity) x));
                                // For parcel entities, only existing items without an Id are kept.
                                // Every item with an Id is replaced by the returned list.
                                results = allItems.Where(x => !x.Id.HasValue && !wrappers.Select(w => w.Id).Contains(x.Id)).Union(wrappers);
                                break;
                        }

                        // Both the parent and the local variable are updated, so the selection
                        // step below works on the merged list.
                        parent.Items = allItems = new ObservableCollection<FormViewItemWrapper>(results.Distinct());
                    }

                    if (response?.PickerItems != null && response.PickerItems.Any())
                    {
                        // All with a constant true serves as a for-each. Only items with an Id get
                        // their flag reset, and each is selected exactly when the dialog returned
                        // its Id as selected.
                        allItems.Where(x => x.Id.HasValue).All(x =>
                        {
                            x.IsSelected = selectedItems.Select(item => item.Id).Contains(x.Id);
                            return true;
                        });
                            
                        SetCustomViewSelectedItems(parent, allItems);
                        Calculate();
                        // Here the missing flag can only be cleared, once at least one item is
                        // selected. It is never set to true.
                        parent.IsMissing = parent.IsMissing && !allItems.Any(x => x.IsSelected);
                        // Subscribers filter on the parent id string and the "Refresh" message
                        // name, and receive the ids of the selected items.
                        MessagingCenter.Send<string, IEnumerable<long>>(parent.Id.ToString(), "Refresh", allItems.Where(x => x.IsSelected && x.Id.HasValue).Select(x => x.Id.Value));
                    }
                }
            }
            catch (Exception exception)
            {
                LoggerService.Error(ex: exception);
            }
            finally
            {
                IsBusy = false;
            }

        }
        
        public DelegateCommand<object[]> SelectedToogleCommand { get; private set; }
        /// <summary>
        /// Expects param as [tapped item, parent form]. This is single selection by title: every
        /// item whose Title equals the tapped one becomes selected and all others are cleared, so
        /// two items sharing a title are both selected.
        /// </summary>
        public virtual async Task ExecuteSelectedToogleCommand(object[] param)
        {
            if (IsBusy) return;
            try
            {
                if (!IsBusy)
                {
                    IsBusy = true;

                    await Task.Delay(10);
                    var item = (FormViewItemWrapper) param[0];
                    var element = (FormViewWrapper) param[1];

                    if (!item.IsDisabled)
                    {
                        element.Items.All(x =>
                        {
                            x.IsSelected = x.Title == item.Title;
                            return true;
                        });
                        // A choice has now been made, so the form is no longer flagged as missing.
                        element.IsMissing = false;

                        // If the tapped item has no Id, Value throws after the selection has
                        // already changed. The exception is logged and no message is sent.
                        MessagingCenter.Send<string, IEnumerable<long>>(element.Id.ToString(), "Refresh", new List<long>() { item.Id.Value });
                    }
                }
            }
            catch (Exception exception)
            {
                LoggerService.Error(ex: exception);
            }
            finally
            {
                IsBusy = false;
            }
        }

        public DelegateCommand<FormViewWrapper> SeeMoreToogleCommand { get; private set; }
        /// <summary>
        /// Expands a collapsed list by making every ordinary item visible and hiding every item
        /// flagged as the see-more button.
        /// </summary>
        public async Task ExecuteSeeMoreToogleCommand(FormViewWrapper param)
        {
            if (IsBusy) return;
            try
            {
                if (!IsBusy)
                {
                    IsBusy = true;

                    param.Items.All(x =>
                    {
                        x.IsVisible = !x.IsSeeMoreButton;
                        return true;
                    });

                }
            }
            catch (Exception exception)
            {
                LoggerService.Error(ex: exception);
            }
            finally
            {
                IsBusy = false;
            }
        }
        #endregion

        #region Methods

        /// <summary>
        /// Empty here. It runs after a remove and after a picker selection, but not after a toggle
        /// selection.
        /// </summary>
        protected virtual void Calculate()
        {
        }

        /// <summary>
        /// Gives the picker or parcel view a fresh collection holding only the selected items. Any
        /// other kind of custom view is left untouched.
        /// </summary>
        public void SetCustomViewSelectedItems(FormViewWrapper parent, IEnumerable<FormViewItemWrapper> items)
        {
            if (parent.CustomView is PickerView pickerView)
            {
                pickerView.SelectedItems = new ObservableCollection<FormViewItemWrapper>(items.Where(x => x.IsSelected));
            }
            if (parent.CustomView is ParcelleView parcelleView)
            {
                parcelleView.SelectedItems = new ObservableCollection<FormViewItemWrapper>(items.Where(x => x.IsSelected));
            }

        }

        #endregion

        #region Privates
        private PickerListItem PickerListItemFactory(FormViewItemWrapper x)
        {
            // Uses the same secondary rule as the inline picker projection. A null CultureId uses
            // IsSecondary. CultureId 5 with _idCulture 5 gives false, and with _idCulture 7 gives
            // true.
            return new PickerListItem(x, x.CultureId == null ? x.IsSecondary : x.CultureId != _idCulture);
        }
        #endregion
    }
}
