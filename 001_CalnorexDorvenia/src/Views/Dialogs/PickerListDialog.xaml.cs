/*
 * Shows a popup list of picker items that the user can filter, select and, optionally, extend with
 * items fetched through the sync service. The caller passes a TaskCompletionSource and awaits it.
 * Accept, a single-selection tap, cancel, back and background taps each complete it with a
 * PickerDialogResult. All items, both passed in and fetched, live in one observable collection.
 * GetSource rebuilds the filtered and sorted view of that collection after every change, and also
 * updates the empty-state label.
 */
using DynamicData;
using Calnorex.Dorvenia.Commons.Enums;
using Calnorex.Dorvenia.Helpers;
using Calnorex.Dorvenia.Model.CustomObjects;
using Calnorex.Dorvenia.Model.DTOs.Down;
using Calnorex.Dorvenia.Services.Interfaces;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Calnorex.Dorvenia.Views.Dialogs
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PickerListDialog : PopupPage, INotifyPropertyChanged
	{
        private readonly IAlertDialogService _alertDialogService;
        private readonly ISyncService _syncService;
        private readonly IDatabaseService _databaseService;
        private readonly string _referentielName;
        private List<object> _newItems;
        private string _searchText;
        private long? _idCulture;
        private long? _idSousFiliere;
        /// <summary>
        /// Only the first TrySetResult takes effect, so a later close path (for example the
        /// background click after a cancel) leaves the caller's result unchanged.
        /// </summary>
        private readonly TaskCompletionSource<PickerDialogResult> _tcs;
        /// <summary>
        /// Holds every item shown, with selection state kept on each item. The accept result
        /// returns this whole collection, unselected items included.
        /// </summary>
        private ObservableCollection<PickerListItem> _initialitems;
        private readonly bool _isMultiSelection;

        /// <summary>
        /// Stays true until an API search starts. While true, the first size change of a view adds
        /// that view's height to the list height.
        /// </summary>
        private bool _canResize;

		private string messageNoData = "Aucune donnée disponible";
		private string messageNoResult = "Aucun résultat ne correspond à votre recherche";
		private string messageNoResultByApi = "Si aucun résultat ne correspond à votre recherche, vous avez la possibilité d'élargir la recherche en cliquant sur le bouton ci-dessous.";
		public PickerListDialog (
            IAlertDialogService alertDialogService,
            ISyncService syncService,
            IDatabaseService databaseService,
            string referentielName,
            TaskCompletionSource<PickerDialogResult> tcs,
            string title,
            IEnumerable<PickerListItem> items,
            bool isMultiSelection,
            bool isSearchable = false,
            bool isSearchableByApi = false, 
			long? idCulture = null, 
			long? idSousFiliere = null
        ) {
            // Any construction failure is written to the console and then rethrown, so the caller
            // still sees the exception.
            try
            {
                _canResize = true;
                _alertDialogService = alertDialogService;
                _syncService = syncService;
                _databaseService = databaseService;
                _referentielName = referentielName;
                _idCulture = idCulture;
                _idSousFiliere = idSousFiliere;
                _tcs = tcs;

                InitializeComponent();

                SearchButton.IsVisible = isSearchableByApi;
                TextSearchBar.IsVisible = isSearchable;
                TitleLabel.Text = title;
                _initialitems = new ObservableCollection<PickerListItem>(items);
                list.ItemsSource = GetSource();
                _isMultiSelection = isMultiSelection;
                // Gives the list more starting height when the API search button is visible.
                list.HeightRequest = isSearchableByApi ? 200 : 120;
                IsBusyIndicator.IsVisible = false;
                // No search text exists yet, so this shows the no-data message only when no items
                // were passed in.
                LabelEmpty.Text = string.IsNullOrWhiteSpace(_searchText) && _initialitems?.Any() != true
                    ? messageNoData
                    : messageNoResult;
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
                throw;
            }
        }

        private async void AcceptButton_OnClicked(object sender, EventArgs e)
        {
            await SaveAndClose();
        }

        private async void RefuseButton_OnClicked(object sender, EventArgs e)
        {
            await PopupNavigation.Instance.PopAsync(true);
            // Cancelling returns null items but still hands back any references fetched by API
            // searches.
            _tcs.TrySetResult(new PickerDialogResult(null, _newItems));
        }

        protected override bool OnBackgroundClicked()
        {
            _tcs.TrySetResult(new PickerDialogResult(null, _newItems));
            return base.OnBackgroundClicked();
        }

        protected override bool OnBackButtonPressed()
        {
            _tcs.TrySetResult(new PickerDialogResult(null, _newItems));
            return base.OnBackButtonPressed();
        }

        private async void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            // The tapped item arrives as the gesture's command parameter, not as the sender.
            var item = (PickerListItem)((TappedEventArgs)e).Parameter;
            item.IsSelected = !item.IsSelected;

            if (item.IsSecondary && item.IsSelected)
                await UpdateSecondaryItem(item);

            // In single selection, selecting an item clears every other item and closes at once.
            // Tapping a selected item only unselects it and leaves the popup open.
            if (!_isMultiSelection && item.IsSelected)
            {
                // All is used only to visit each item: the lambda always returns true, so no item
                // is skipped.
                _initialitems.All(x =>
                {
                    if(x.Id != item.Id)
                        x.IsSelected = false;

                    return true;
                });

                await SaveAndClose();
            }
        }

        private async Task SaveAndClose()
        {
            await PopupNavigation.Instance.PopAsync(true);
            // The popup is removed before the result is set, so code awaiting the task runs after
            // the dialog has closed.
            _tcs.TrySetResult(new PickerDialogResult(_initialitems, _newItems));
        }

        private void TextSearchBar_TextChanged(object sender, TextChangedEventArgs e)
        {
            _searchText = e.NewTextValue;
            TextSearchBar.BorderColor = (Color)Application.Current.Resources["PrimaryTextColorLight"];
            // Rebuilding the source after each keystroke reapplies the filter and refreshes the
            // empty-state label.
            list.ItemsSource = GetSource();
            list.ScrollTo(0, position: ScrollToPosition.Start);
        }

        bool SearchForText(PickerListItem entity, string text)
        {
            if (string.IsNullOrEmpty(text))
                return true;

            // Every space-separated word must appear in the item's searchString. For example, "ble
            // dur" matches only items containing both "ble" and "dur". Each word is lowercased,
            // but searchString is compared as stored. A null searchString matches any word.
            var texts = text?.Split(' ');
            return texts != null && texts.Length >= 1 &&
                texts.Aggregate(true, (current, word) => current & (entity.searchString?.Contains(word?.ToLower()) ?? true));

        }

        private void VisualElement_OnSizeChanged(object sender, EventArgs e)
        {
            if (_canResize)
            {
                var view = (View)sender;
                // The handler unsubscribes after one use, so each view adds its height at most
                // once.
                list.HeightRequest += view.Height;
                view.SizeChanged -= VisualElement_OnSizeChanged;
            }
        }

        private async void TapGestureRecognizer_OnTapped(object sender, EventArgs e)
        {
            await GetResearch();
        }

        private async Task GetResearch()
        {
            try
            {
                // A search already in progress makes further taps do nothing.
                if (IsBusyIndicator.IsVisible)
                    return;

                if (string.IsNullOrEmpty(_searchText))
                {
                    TextSearchBar.BorderColor = Color.Red;
                    _alertDialogService.AlertError("Information", "La saisie d'un caractère est obligatoire pour lancer la recherche.");
                }
                else
                {
                    // Stops later size changes from growing the list once results may be added.
                    _canResize = false;
                    IsBusyIndicator.IsVisible = true;

                    // The reference name picks the source in this order: ReferenceType enum, then
                    // AgriReferenceType enum, then the literal names "parcelle" and "variete",
                    // compared in lower case. A name that matches none of them fetches nothing.
                    if (!string.IsNullOrEmpty(_referentielName))
                    {
                        var referenceValue = EnumHelper.GetEnumValueFromAttribute(typeof(ReferenceType), _referentielName);
                        if (Enum.TryParse(referenceValue, out ReferenceType referenceEnumValue))
                        {
                            var responses = await _syncService
												  .LoadReferences(referenceEnumValue, _searchText);
							if (responses?.Any() == true)
                            {
                                // _newItems grows with each search. Each search adds only the
                                // responses whose id is not already in the list, compared by
                                // ReferenceId here and by CalnorexId in the other branches.
                                _newItems = new List<object>((_newItems ?? new List<object>()).Concat(responses
                                    .Where(x => !_initialitems.Select(y => y.Id)
                                    .Contains(x.ReferenceId))));

                                // The same id filter is applied again here to turn only unseen
                                // responses into list items, so items already shown are not
                                // duplicated.
                                var selected = responses
                                    .Where(x => !_initialitems.Select(y => y.Id).Contains(x.ReferenceId))?
                                    .Select(x => new PickerListItem(x));

                                if (selected?.Any() == true)
                                {
                                    // AddRange comes from DynamicData and appends to the
                                    // observable collection. Reassigning ItemsSource then
                                    // reapplies the current filter and sort.
                                    _initialitems.AddRange(selected);
                                    list.ItemsSource = GetSource();
                                }
                            }
                        }
                        else
                        {
							var referenceAgriValue = EnumHelper.GetEnumValueFromAttribute(typeof(AgriReferenceType), _referentielName);
							if (Enum.TryParse(referenceAgriValue, out AgriReferenceType referenceAgriEnumValue))
							{
								var responses = await _syncService
													  .LoadAgriReferences(referenceAgriEnumValue, _searchText);
								if (responses?.Any() == true)
								{
									_newItems = new List<object>((_newItems ?? new List<object>()).Concat(responses
										.Where(x => !_initialitems.Select(y => y.Id)
										.Contains(x.CalnorexId))));

									var selected = responses
										.Where(x => !_initialitems.Select(y => y.Id).Contains(x.CalnorexId))?
										.Select(x => new PickerListItem(x));

									if (selected?.Any() == true)
									{
										_initialitems.AddRange(selected);
										list.ItemsSource = GetSource();
									}
								}
							}
							else
							{
								if (_referentielName.ToLower() == "parcelle")
								{
									var responses = await _syncService
														  .LoadAgriParcelleReferences(_searchText);
									if (responses?.Any() == true)
									{
										_newItems = new List<object>((_newItems ?? new List<object>()).Concat(responses
											.Where(x => !_initialitems.Select(y => y.Id)
											.Contains(x.CalnorexId))));

										var selected = responses
											.Where(x => !_initialitems.Select(y => y.Id).Contains(x.CalnorexId))?
											.Select(x => new PickerListItem(x));

										if (selected?.Any() == true)
										{
											_initialitems.AddRange(selected);
											list.ItemsSource = GetSource();
										}
									}
								}
								else
									if (_referentielName.ToLower() == "variete")
								{
									var responses = await _syncService
														  .LoadVarietes(_searchText, _idCulture, _idSousFiliere);
									if (responses?.Any() == true)
									{
										_newItems = new List<object>((_newItems ?? new List<object>()).Concat(responses
											.Where(x => !_initialitems.Select(y => y.Id)
											.Contains(x.ReferenceId))));

										var selected = responses
											.Where(x => !_initialitems.Select(y => y.Id).Contains(x.ReferenceId))?
											.Select(x => new PickerListItem(x));

										if (selected?.Any() == true)
										{
											_initialitems.AddRange(selected);
											list.ItemsSource = GetSource();
										}
									}
								}
							}
                        }
                    }
                }
            }
            finally
            {
                // Runs on every exit, including when a sync call throws, so the busy indicator is
                // cleared.
                IsBusyIndicator.IsVisible = false;
            }
        }

        private IEnumerable<PickerListItem> GetSource()
        {
            // Non-secondary items sort before secondary ones because false orders before true.
            // Ties are broken by Position, then by Text. The query is deferred, so the list
            // enumerates it again.
            var sortedList = _initialitems.Where(x => SearchForText(x, _searchText))?.OrderBy(x => x.IsSecondary)?.ThenBy(x => x.Position)?.ThenBy(x => x.Text);

            LabelEmpty.IsVisible = sortedList?.Any() != true;
            // The no-data message appears only when the search text is blank and nothing is shown.
            // Any other empty result shows the no-result message.
            LabelEmpty.Text = string.IsNullOrWhiteSpace(_searchText) && sortedList?.Any() != true ? messageNoData : messageNoResult;

            return sortedList;
        }

        private async Task UpdateSecondaryItem(PickerListItem item)
        {
            // Only names that parse as AgriReferenceType update the database. ReferenceType names,
            // parcels and any other name leave storage untouched.
            if (!string.IsNullOrEmpty(_referentielName))
            {
                var referenceValue = EnumHelper.GetEnumValueFromAttribute(typeof(ReferenceType), _referentielName);
                if (Enum.TryParse(referenceValue, out ReferenceType referenceEnumValue))
                {
                    return;
                }
                else
                {
					var referenceAgriValue = EnumHelper.GetEnumValueFromAttribute(typeof(AgriReferenceType), _referentielName);
					if (Enum.TryParse(referenceAgriValue, out AgriReferenceType referenceAgriEnumValue))
					{
						_databaseService.UpdateSecondaryAgriReferences(referenceAgriEnumValue, item.Id);
					}
					else 
					{
						if (_referentielName.ToLower() == "parcelle")
						{
							return; // on ne prend pas en compte les update de parcelle (pas de champs secondary)
						}
					}
                }
            }
        }
    }
}
