/*
 * A Xamarin.Forms content view whose XAML layout is loaded in the constructor, exposing a
 * selected-items collection as a bindable property so a page can bind it.
 */
using Calnorex.Dorvenia.Model.EntityWrappers;
using Calnorex.Dorvenia.ViewModels.Base;
using System.Collections.ObjectModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Calnorex.Dorvenia.Views.CustomViews.FormViews
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ParcelleView : ContentView
    {


        /// <summary>
        /// The default binding mode is two-way, so values set here flow back to the bound source;
        /// the default is null, so no collection exists until one is bound or set.
        /// </summary>
        public static readonly BindableProperty SelectedItemsProperty =
           BindableProperty.Create(nameof(SelectedItems),
                   typeof(ObservableCollection<FormViewItemWrapper>),
               typeof(ParcelleView), null, BindingMode.TwoWay);
        public ParcelleView()
        {
            InitializeComponent();


        }

        public ObservableCollection<FormViewItemWrapper> SelectedItems
        {
            get
            {
                // Returns null while nothing has been bound or assigned.
                return (ObservableCollection<FormViewItemWrapper>)GetValue(SelectedItemsProperty);
            }
            set
            {
                SetValue(SelectedItemsProperty, value);
            }
        }


    }
}
