/*
 * Defines a content view with a bindable SelectedItems collection of form view item wrappers, so a
 * binding can both read and replace the selection.
 */
using Calnorex.Dorvenia.ViewModels.Base;
using System.Collections.ObjectModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Calnorex.Dorvenia.Views.CustomViews.FormViews
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PickerView : ContentView
    {

        /// <summary>
        /// Two-way is the default mode, so a binding writes changes back without naming a mode; no
        /// default value is given, so the collection starts null.
        /// </summary>
        public static readonly BindableProperty SelectedItemsProperty =
            BindableProperty.Create("SelectedItems", typeof(ObservableCollection<Model.EntityWrappers.FormViewItemWrapper>), typeof(PickerView), defaultBindingMode: BindingMode.TwoWay);

        public ObservableCollection<Model.EntityWrappers.FormViewItemWrapper> SelectedItems
        {
            get => (ObservableCollection<Model.EntityWrappers.FormViewItemWrapper>)GetValue(SelectedItemsProperty);
            set => SetValue(SelectedItemsProperty, value);
        }

        public PickerView() => InitializeComponent();
    }
}
