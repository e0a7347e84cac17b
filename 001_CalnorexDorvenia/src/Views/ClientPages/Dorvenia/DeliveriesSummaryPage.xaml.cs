/*
 * Keeps the CollectionView's first item in view whenever its ItemsSource is replaced or an "Added"
 * message arrives whose sender is the string "ChildrenAdded".
 */
using Calnorex.Dorvenia.Views.CustomViews;
using System.ComponentModel;
using Xamarin.Forms;

namespace Calnorex.Dorvenia.Views.ClientPages.Dorvenia
{
    public partial class DeliveriesSummaryPage : ContentPage
    {
        public DeliveriesSummaryPage()
        {
            InitializeComponent();
            // Unsubscribing first under the same subscriber key drops any handler left by an
            // earlier instance of this page.
            MessagingCenter.Unsubscribe<string>("ChildrenAdded", "Added");
            MessagingCenter.Subscribe<string>("ChildrenAdded", "Added", (sender) =>
            {
                if (sender == "ChildrenAdded")
                    CollectionView.ScrollTo(0, position: ScrollToPosition.MakeVisible);
            });
        }

        void CollectionView_OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Other property changes are ignored.
            if(e.PropertyName == "ItemsSource")
            {
                CollectionView.ScrollTo(0, position: ScrollToPosition.MakeVisible);
            }
        }
    }
}
