/*
 * Shows a bottom sheet for one offer group item and reports the user's choice through a task that
 * the caller awaits; the constructor hands the item and that task's completion source to the inner
 * BottomSheet, and the back button completes it with null.
 */
using Calnorex.Dorvenia.Model.CustomObjects;
using Calnorex.Dorvenia.Model.EntityWrappers;
using System.Threading.Tasks;
using Xamarin.Forms.Xaml;

namespace Calnorex.Dorvenia.Views.Dialogs
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BottomSheetDialog
    {
        TaskCompletionSource<BottomSheetResult> _tcsActionToDoOrObjectifToDelete;


        /// <summary>
        /// Ctor de la classe BottomSheetDialog
        /// </summary>
        /// <param name="tcsActionToDoOrObjectifToDelete"></param>
        public BottomSheetDialog(TaskCompletionSource<BottomSheetResult> tcsActionToDoOrObjectifToDelete, OfferGroupItemEntityWrapper item)
        {
            InitializeComponent();
            _tcsActionToDoOrObjectifToDelete = tcsActionToDoOrObjectifToDelete;
            BottomSheet.SelectedItem = item;
            // The sheet and this page share one completion source, so whichever completes it first
            // decides the result.
            BottomSheet.TcsActionToDoOrObjectifToDelete = _tcsActionToDoOrObjectifToDelete;
        }

        protected override bool OnBackButtonPressed()
        {
            // TrySetResult does not throw if the sheet already set a result, and null tells the
            // awaiting caller the sheet was dismissed without a choice.
            _tcsActionToDoOrObjectifToDelete?.TrySetResult(null);
            return base.OnBackButtonPressed();
        }
    }
}
