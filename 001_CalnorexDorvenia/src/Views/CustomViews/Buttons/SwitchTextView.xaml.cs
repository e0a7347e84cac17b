/*
 * Holds a bindable boolean, IsBuy, that each tap inverts; because the default binding mode is
 * TwoWay, a bound source receives every toggle.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Calnorex.Dorvenia.Views.CustomViews.Buttons
{
    [XamlCompilation(XamlCompilationOptions.Compile)]

    public partial class SwitchTextView : ContentView
    {

        /// <summary>
        /// Defaults to false, so the view starts unset until a binding or caller supplies a value.
        /// </summary>
        public static readonly BindableProperty IsBuyProperty =
          BindableProperty.Create(propertyName: "IsBuy",
              returnType: typeof(bool),
              declaringType: typeof(SwitchTextView),
              defaultValue: default(bool),
              defaultBindingMode: BindingMode.TwoWay);

        public bool IsBuy
        {
            get { return (bool)GetValue(IsBuyProperty); }
            set
            {
                SetValue(IsBuyProperty, value);
            }
        }

        public SwitchTextView()
        {
            InitializeComponent();

        }

        private void TapGestureRecognizer_Tapped(object sender, System.EventArgs e)
        {
            // Reads the current value and writes its negation, so two taps return to the starting
            // state.
            IsBuy = !IsBuy;
        }
    }
}
