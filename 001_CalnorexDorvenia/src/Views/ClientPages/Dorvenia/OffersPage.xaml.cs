/*
 * Asks for an offers reload through a "Load" message each time the page appears, and scrolls its
 * list to the top when an "Added" message comes from "ChildrenAdded".
 */
using System;
using Calnorex.Dorvenia.Services;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Calnorex.Dorvenia.Views.ClientPages.Dorvenia
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OffersPage : ContentPage
    {
        public OffersPage()
        {
            InitializeComponent();
            // Drops any earlier subscription under the same subscriber key, so building this page
            // again leaves only one scroll handler.
            MessagingCenter.Unsubscribe<string>("ChildrenAdded", "Added");

            MessagingCenter.Subscribe<string>("ChildrenAdded", "Added", sender => {
                if (sender == "ChildrenAdded") collection.ScrollTo(0, -1, ScrollToPosition.MakeVisible);
            });
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            MessagingCenter.Send<string>("OffersRefresh", "Load");
        }
    }
}
