/*
 * Collects a parcel name and a commune in a popup and hands them to whoever awaits the supplied
 * TaskCompletionSource. Accept checks both fields, closes the popup and completes the task with
 * the shared result object. Refuse, a background tap and the back button complete it with null
 * instead. Tapping the commune field loads communes from the database and opens a picker list that
 * can also return newly created communes, which are broadcast before the selected commune is
 * stored on the result. TrySetResult lets only the first completion take effect, so later exits
 * cannot overwrite an earlier answer.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Calnorex.Dorvenia.Commons.Enums;
using Calnorex.Dorvenia.Model.CustomObjects;
using Calnorex.Dorvenia.Model.Entities;
using Calnorex.Dorvenia.Model.Entities.Interfaces;
using Calnorex.Dorvenia.Services.Interfaces;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Calnorex.Dorvenia.Dialogs
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ParcelleDialog : PopupPage
    {
        private readonly IDatabaseService _databaseService;
        private readonly ISyncService _syncService;
        private readonly string _referentielName;
        private readonly IAlertDialogService _alertDialogService;
        /// <summary>
        /// The caller owns this source and awaits its Task; each exit path completes it, with null
        /// meaning the dialog was dismissed.
        /// </summary>
        private readonly TaskCompletionSource<ParcelleDialogResult> _tcs;
        /// <summary>
        /// Created once and updated each time a commune is picked, so the choice survives repeated
        /// picker openings and is the object Accept returns.
        /// </summary>
        private readonly ParcelleDialogResult _parcelle;

        public ParcelleDialog(ISyncService syncService, IDatabaseService databaseService, string referentielName, IAlertDialogService alertDialogService, TaskCompletionSource<ParcelleDialogResult> tcs)
        {
            InitializeComponent();
            _syncService = syncService;
            _databaseService = databaseService;
            _referentielName = referentielName;
            _alertDialogService = alertDialogService;
            _tcs = tcs;
            _parcelle = new ParcelleDialogResult();
            // The busy indicator also guards the tap handler, which ignores taps while it is
            // visible.
            IsBusy.IsVisible = false;
        }

        private async void AcceptButton_OnClicked(object sender, EventArgs e)
        {
            // The commune is checked through the picker's text, which the tap handler sets and
            // clears together with _parcelle.Commune.
            if (string.IsNullOrEmpty(ParcelleEntry.Text) || string.IsNullOrEmpty(PickerCommune.Text))
            {
                await _alertDialogService.AlertError("Erreur",
                    "Veuillez compléter l’ensemble des champs obligatoires.", false);
                return;
            }

            // The popup is removed before the result is set, so the awaiting caller resumes after
            // the dialog has left the popup stack.
            await PopupNavigation.Instance.PopAsync();
            _parcelle.Name = ParcelleEntry.Text;
            _tcs.TrySetResult(_parcelle);
        }

        private async void RefuseButton_OnClicked(object sender, EventArgs e)
        {
            await PopupNavigation.Instance.PopAsync();
            _tcs.TrySetResult(null);
        }

        protected override bool OnBackgroundClicked()
        {
            // Completes with null before the base handling; if Accept or Refuse already completed
            // the task, this call has no effect.
            _tcs.TrySetResult(null);
            return base.OnBackgroundClicked();
        }

        protected override bool OnBackButtonPressed()
        {
            _tcs.TrySetResult(null);
            return base.OnBackButtonPressed();
        }

        private async void TapGestureRecognizer_OnTapped(object sender, EventArgs e)
        {
            try
            {
                // A second tap while communes load or the picker is open does nothing.
                if (!IsBusy.IsVisible)
                {
                    IsBusy.IsVisible = true;
                    
                    var listCommunes = await _databaseService.GetCommunes();

                    var dialogResult = await _alertDialogService.PickerListAsync(_alertDialogService, _syncService, _databaseService, _referentielName, "Commune",
                        listCommunes.Select(x => new PickerListItem(x, _parcelle.Commune?.Id == x.Id)).ToList(), false);

                    if (dialogResult != null)
                    {
                        if (dialogResult.PickerNewItems?.Any() == true)
                        {
                            var newlyCreatedCommunes = dialogResult.PickerNewItems.Select(x =>
                                new ReferenceAgriEntity((IReferenceAgriEntity)x, AgriReferenceType.Commune,
                                    DateTime.Now));

                            // Union keeps the new communes reachable for the selection lookup
                            // below, which matches on CalnorexId; without it a newly created
                            // commune could not be selected and First would throw.
                            listCommunes = listCommunes.Union(newlyCreatedCommunes);
                            
                            // Sends the new communes to any MessagingCenter subscriber listening
                            // for "AddCommunes".
                            MessagingCenter.Send(newlyCreatedCommunes, "AddCommunes");
                        }
                        
                        if (dialogResult.PickerItems?.Any() == true)
                        {
                            // Both First calls throw if no item is flagged IsSelected or no
                            // commune has that CalnorexId; the catch block logs and rethrows.
                            var commune = listCommunes.First(x => x.CalnorexId == dialogResult.PickerItems.First(y => y.IsSelected).Id);
                            _parcelle.Commune = commune;
                            PickerCommune.Text = commune.Name;
                        }
                        else
                        {
                            // An empty selection clears both the result and the displayed text, so
                            // a later Accept fails validation.
                            _parcelle.Commune = null;
                            PickerCommune.Text = string.Empty;
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                Console.WriteLine(exception);
                throw;
            }
            finally
            {
                // Runs after success, a null picker result or an exception, so the guard is always
                // released and the field can be tapped again.
                IsBusy.IsVisible = false;
            }
        }
    }
}
