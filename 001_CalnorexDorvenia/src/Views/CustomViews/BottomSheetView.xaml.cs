/*
 * Shows a popup sheet and reports the user's choice through a TaskCompletionSource. A background
 * tap or a finished pan completes it with null, an action tap with that action's id, and a delete
 * tap with the tapped objective. Every handler then closes all open popups. The caller sets the
 * completion source before showing the sheet and awaits its task.
 */
using Calnorex.Dorvenia.Commons.Enums;
using Calnorex.Dorvenia.Model.CustomObjects;
using Calnorex.Dorvenia.Model.EntityWrappers;
using Calnorex.Dorvenia.Model.Entities;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Calnorex.Dorvenia.Views.CustomViews
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BottomSheetView : ContentView
    {
        /// <summary>
        /// The binding is two-way by default, so changes flow back to the bound source.
        /// </summary>
        public static readonly BindableProperty SelectedItemProperty = BindableProperty.Create(nameof(SelectedItem),
            typeof(OfferGroupItemEntityWrapper), typeof(BottomSheetView), null, BindingMode.TwoWay);

        /// <summary>
        /// Handlers use TrySetResult, so only the first gesture sets the result and later ones are
        /// ignored instead of throwing.
        /// </summary>
        public TaskCompletionSource<BottomSheetResult> TcsActionToDoOrObjectifToDelete;

        public BottomSheetView()
        {
            InitializeComponent();
        }

        public OfferGroupItemEntityWrapper SelectedItem
        {
            get => (OfferGroupItemEntityWrapper)GetValue(SelectedItemProperty);
            set => SetValue(SelectedItemProperty, value);
        }

        private void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            TcsActionToDoOrObjectifToDelete?.TrySetResult(null);
            // The result is set before the pop, and the pop is not awaited.
            Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAllAsync();
        }

        private void PanGestureRecognizer_PanUpdated(object sender, PanUpdatedEventArgs e)
        {
            // Only Completed counts, so any finished pan dismisses the sheet whatever its
            // direction or distance.
            if (e.StatusType == GestureStatus.Completed)
            {
                TcsActionToDoOrObjectifToDelete?.TrySetResult(null);
                Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAllAsync();
            }
                
        }

        private void OnSelectedAction(object sender, EventArgs e)
        {
            // The tap parameter must be a boxed long, or the unboxing cast throws.
            var actionId = (long)((TappedEventArgs)e).Parameter;
            TcsActionToDoOrObjectifToDelete?.TrySetResult(new BottomSheetResult(BottomSheetEnumResult.Action, actionId, null));
            Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAllAsync();
        }

        private void OnDeleteObjectif(object sender, EventArgs e)
        {
            var objectif = (Model.Entities.Base.BaseObjectifEntity)((TappedEventArgs)e).Parameter;
            TcsActionToDoOrObjectifToDelete?.TrySetResult(new BottomSheetResult(BottomSheetEnumResult.DeleteObjectif,
                null, objectif));
            Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAllAsync();
        }
    }
}
