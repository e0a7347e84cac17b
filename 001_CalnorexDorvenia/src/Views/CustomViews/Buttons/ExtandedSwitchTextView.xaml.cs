/*
 * Shows a three-way selector (Tout, Achat, Vendre) whose selected segment displays its grid while
 * the other two display their labels. A tap writes the segment's parameter into State, and the
 * State property's change callback calls UpdateSegments to redraw. Bindings and code that set
 * State go through the same path, so the visible pill always follows the last value assigned.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Calnorex.Dorvenia.Views.CustomViews.Buttons
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ExtandedSwitchTextView
    {
        
        /// <summary>
        /// Bound under the name "State" and owned by SwitchTextView. Any change of value, from a
        /// binding, from code or from a tap, refreshes which pill is visible.
        /// </summary>
        public static readonly BindableProperty IsBuyProperty =
            BindableProperty.Create("State",
                typeof(ExtandedSwitchViewEnum),
                typeof(SwitchTextView), propertyChanged: (bindable, oldValue, newValue) =>
                    (bindable as ExtandedSwitchTextView)?.UpdateSegments());

        public ExtandedSwitchViewEnum State
        {
            get { return (ExtandedSwitchViewEnum)GetValue(IsBuyProperty); }
            set
            {
                SetValue(IsBuyProperty, value);
            }
        }

        public ExtandedSwitchTextView()
        {
            InitializeComponent();
            // Lays out the Tout arrangement directly, because the change callback runs only when
            // State is later set to a different value.
            GridAll.IsVisible = true;
            LabelAll.IsVisible = false;
            GridBuy.IsVisible = false;
            LabelBuy.IsVisible = true;
            GridSell.IsVisible = false;
            LabelSell.IsVisible = true;
        }

        private void TapGestureRecognizer_OnTapped(object sender, EventArgs e)
        {
            // The tap's command parameter must be a whole number that maps to the enum, e.g. a
            // parameter of "1" becomes (ExtandedSwitchViewEnum)1; a non-numeric parameter makes
            // int.Parse throw.
            var enumtype = ((TappedEventArgs)e).Parameter;
                State = (ExtandedSwitchViewEnum)int.Parse(enumtype.ToString());
        }

        private void UpdateSegments()
        {
            // In every case exactly one Grid is shown and its Label hidden, while the other two
            // pairs do the opposite.
            switch (State)
            {
                case ExtandedSwitchViewEnum.Tout:
                    GridAll.IsVisible = true;
                    LabelAll.IsVisible = false;
                    GridBuy.IsVisible = false;
                    LabelBuy.IsVisible = true;
                    GridSell.IsVisible = false;
                    LabelSell.IsVisible = true;
                    break;
                case ExtandedSwitchViewEnum.Achat:
                    GridAll.IsVisible = false;
                    LabelAll.IsVisible = true;
                    GridBuy.IsVisible = true;
                    LabelBuy.IsVisible = false;
                    GridSell.IsVisible = false;
                    LabelSell.IsVisible = true;
                    break;
                case ExtandedSwitchViewEnum.Vendre:
                    GridAll.IsVisible = false;
                    LabelAll.IsVisible = true;
                    GridBuy.IsVisible = false;
                    LabelBuy.IsVisible = true;
                    GridSell.IsVisible = true;
                    LabelSell.IsVisible = false;
                    break;
                // A value outside the three named members falls back to the Tout layout.
                default:
                    GridAll.IsVisible = true;
                    LabelAll.IsVisible = false;
                    GridBuy.IsVisible = false;
                    LabelBuy.IsVisible = true;
                    GridSell.IsVisible = false;
                    LabelSell.IsVisible = true;
                    break;
            }

            
        }
    }
}
