/*
 * A tappable year picker: Year is a two-way bindable property, so a bound source sees each change,
 * and every change rewrites the LabelYear text through the static callback.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Calnorex.Dorvenia.Views.CustomViews {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HarvestYearSelectorView : ContentView {
        public HarvestYearSelectorView() {
            this.InitializeComponent();
        }


        #region BINDABLEPROPERTIES
        public static readonly BindableProperty YearProperty = BindableProperty.Create(
                nameof(Year),
                typeof(int),
                typeof(HarvestYearSelectorView),
                defaultBindingMode: BindingMode.TwoWay,
                propertyChanged: PropertyChanged
            );

        public int Year {
            get {
                return (int)GetValue(YearProperty);
            }
            set {
                SetValue(YearProperty, value);
            }
        }
        #endregion
        private static void PropertyChanged(BindableObject bindable, object oldvalue, object newValue) {
            HarvestYearSelectorView view = (HarvestYearSelectorView)bindable;
            // Runs only when the value actually changes, so the label keeps its XAML text until
            // Year first differs from its initial value.
            view.LabelYear.Text = newValue.ToString();
        }

        private void TapGestureRecognizer_Tapped_next(object sender, EventArgs e) {
            // No upper bound; the setter updates the label and any bound source.
            Year++;
            
        }
        private void TapGestureRecognizer_Tapped_back(object sender, EventArgs e) {
            // No lower bound, so Year can go below zero.
            Year--;
        }
    }
}
