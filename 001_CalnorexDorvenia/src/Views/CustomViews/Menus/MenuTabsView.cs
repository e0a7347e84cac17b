/*
 * Exposes a bindable collection of menu items on a content view whose layout is defined in
 * compiled XAML.
 */
using System.Collections.ObjectModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using MenuItem = Calnorex.Dorvenia.Model.CustomObjects.MenuItem;

namespace Calnorex.Dorvenia.Views.CustomViews.Menus
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MenuTabsView : ContentView
    { 
        #region Properties
        /// <summary>
        /// The default is null, so the view has no items until a binding or the setter supplies a
        /// collection; one-way binding carries source changes into the view only.
        /// </summary>
        public static readonly BindableProperty MenuItemsProperty = BindableProperty.Create(
            propertyName: nameof(MenuItems),
            returnType: typeof(ObservableCollection<MenuItem>),
            declaringType: typeof(MenuTabsView),
            defaultValue: default(ObservableCollection<MenuItem>),
            defaultBindingMode: BindingMode.OneWay);

        public ObservableCollection<MenuItem> MenuItems
        {
            get => (ObservableCollection<MenuItem>)GetValue(MenuItemsProperty);
            set => SetValue(MenuItemsProperty, value);
        }
        #endregion Properties 

        public MenuTabsView()
        {
            // Loads the compiled XAML layout for this view.
            InitializeComponent();
        }
    }
}
