/*
 * Shows a popup list of companies and reports the user's choice to the caller through the
 * TaskCompletionSource it was given. Each handler first pops the top popup, then completes the
 * task: tapping a row returns that row's Id, refuse returns null, and accept returns the Id of a
 * tapped row or null if none was tapped.
 */
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Calnorex.Dorvenia.Model.CustomObjects;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace Calnorex.Dorvenia.Views.Dialogs
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PickerCompanyDialog : PopupPage
    {
        /// <summary>
        /// TrySetResult ignores any completion after the first, so repeated taps or clicks never
        /// throw.
        /// </summary>
        private readonly TaskCompletionSource<long?> _tcs;
        private ObservableCollection<PickerListItem> _items;
        private PickerListItem _selectedItem;

        public PickerCompanyDialog(TaskCompletionSource<long?> tcs, ObservableCollection<PickerListItem> items)
        {
            InitializeComponent();

            _tcs = tcs;
            _items = items;
            BindableLayout.SetItemsSource(StackLayout, items);
        }

        private async void TapGestureRecognizer_OnTapped(object sender, System.EventArgs e)
        {
            var item = ((PickerListItem) ((TappedEventArgs) e).Parameter);
            // Clears IsSelected on every row of the shared collection; the tapped row's flag is
            // not set here.
            _items.ForEach(x => x.IsSelected = false);
            _selectedItem = item;
            await PopupNavigation.Instance.PopAsync();
            _tcs.TrySetResult(_selectedItem.Id);
        }

        private async void RefuseButton_OnClicked(object sender, System.EventArgs e)
        {
            await PopupNavigation.Instance.PopAsync();
            _tcs.TrySetResult(null);
        }

        private async void AcceptButton_OnClicked(object sender, System.EventArgs e)
        {
            await PopupNavigation.Instance.PopAsync();
            _tcs.TrySetResult(_selectedItem?.Id);
        }
    }
}
