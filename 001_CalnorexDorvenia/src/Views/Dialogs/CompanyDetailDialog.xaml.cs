/*
 * Popup that shows a company's sites and contacts as bound lists, hiding either list when it is
 * null or empty; tapping an item opens the phone dialer or an email draft, and a button closes the
 * popup.
 */
using Calnorex.Dorvenia.Model.Entities;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Calnorex.Dorvenia.Views.Dialogs
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CompanyDetailDialog : PopupPage
    {
        public CompanyDetailDialog(string title, IEnumerable<SiteEntity> sites, IEnumerable<ContactEntity> contacts)
        {
            InitializeComponent();

            Title.Text = title;

            Contacts.SetValue(BindableLayout.ItemsSourceProperty, contacts);
            Sites.SetValue(BindableLayout.ItemsSourceProperty, sites);

            Contacts.IsVisible = contacts?.Any() ?? false;
            Sites.IsVisible = sites?.Any() ?? false;
        }

        private async void OnCloseButtonClicked(object sender, EventArgs e)
        {
            await PopupNavigation.Instance.PopAsync(animate: true);
        }

        private void OnCall(object sender, EventArgs e)
        {
            try
            {
                // The cast expects the event to come from a TapGestureRecognizer whose
                // CommandParameter holds the number; any other EventArgs throws
                // InvalidCastException, which the catch below swallows.
                var phoneToCall = ((TappedEventArgs)e).Parameter?.ToString();
                PhoneDialer.Open(phoneToCall);
            }
            catch (Exception)
            {
                // Other error has occurred.
            }
        }

        private async void OnSendEmail(object sender, EventArgs e)
        {
            try
            {
                // Same tap-parameter cast as OnCall; the address becomes the only recipient of a
                // new draft with no subject or body.
                var recipient = ((TappedEventArgs)e).Parameter?.ToString();

                var message = new EmailMessage
                {
                    To = new List<string> { recipient }
                };
                await Email.ComposeAsync(message);
            }
            catch (Exception)
            {
                // Other error has occurred.
            }
        }
    }
}
