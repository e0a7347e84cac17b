/*
 * Chains a date picker and a time picker. A tap opens the date picker at the stored value, leaving
 * it opens the time picker, and leaving that writes both into an entry. The stored value is parsed
 * from the date element's Text whenever it changes.
 */
using System;
using System.ComponentModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Calnorex.Dorvenia.Views.CustomViews.FormViews
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DateTimePickerView : ContentView
    {
        /// <summary>
        /// Stays DateTime.MinValue until date's Text is first parsed.
        /// </summary>
        private DateTime _date;

        public DateTimePickerView()
        {
            InitializeComponent();

            myDatePicker.Unfocused += MyDatePicker_Unfocused;
            myTimePicker.Unfocused += MyTimePicker_Unfocused;
        }

        private void TapGestureRecognizer_Tapped(object sender, EventArgs eventArgs)
        {
            myDatePicker.Date = _date;
            myDatePicker.Focus();
        }

        private void MyDatePicker_Unfocused(object sender, FocusEventArgs e)
        {
            // Seeds the time from the parsed value, not from the date just picked.
            myTimePicker.Time = _date.TimeOfDay;
            myTimePicker.Focus();
        }

        private void MyTimePicker_Unfocused(object sender, FocusEventArgs e)
        {
            // A date of 5 March 2024 and a time of 14:05 give "05/03/2024 14:05".
            myEntryDateTime.Text = myDatePicker.Date.ToString("dd/MM/yyyy") + " " + myTimePicker.Time.ToString("hh\\:mm");
        }

        private void Date_OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Text")
            {
                // Empty text keeps the previous value; unparseable text makes DateTime.Parse
                // throw.
                if (!string.IsNullOrEmpty(date.Text))
                    _date = DateTime.Parse(date.Text);
            }
        }
    }
}
