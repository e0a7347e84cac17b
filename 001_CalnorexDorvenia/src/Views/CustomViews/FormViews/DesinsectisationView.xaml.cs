/*
 * Runs a yes/no toggle that shows or hides the view's Content and writes "oui" or "non" into the
 * FormViewWrapper taken from the binding context. The wrapper is kept from the first non-null
 * binding context, and a non-empty DefaultValue starts the toggle at yes.
 */
using System;
using Calnorex.Dorvenia.Model.EntityWrappers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Calnorex.Dorvenia.Views.CustomViews.FormViews
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DesinsectisationView : ContentView
    {
        private FormViewWrapper _wrapper;

        public DesinsectisationView()
        {
            InitializeComponent();

            // Starts in the "no" state with Content hidden, until a DefaultValue or a tap changes
            // it.
            SwitchYes.IsVisible = false;
            SwitchNo.IsVisible = true;
            Content.IsVisible = false;
        }


        private void Switch_OnTapped(object sender, EventArgs e)
        {
            SwitchYes.IsVisible = !SwitchYes.IsVisible;
            SwitchNo.IsVisible = !SwitchNo.IsVisible;
            // Content follows the yes state, so each tap that lands on yes shows it.
            Content.IsVisible = SwitchYes.IsVisible;

            _wrapper.EntryValue = SwitchYes.IsVisible ? "oui" : "non";
        }


        private void DesinsectisationView_OnBindingContextChanged(object sender, EventArgs e)
        {
            // Once a wrapper is held, later binding context changes are ignored, so the stored
            // answer is not reset.
            if (_wrapper != null)
                return;

            _wrapper = (FormViewWrapper) BindingContext;

            if (_wrapper == null)
                return;

            if (!string.IsNullOrEmpty(_wrapper.DefaultValue)) {
                SwitchYes.IsVisible = true;
                SwitchNo.IsVisible = false;
                Content.IsVisible = true;

                _wrapper.EntryValue = "oui";
            }
            else {
                _wrapper.EntryValue = "non";
            }
        }
    }
}
