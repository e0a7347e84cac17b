/*
 * Builds the contract page and scrolls its collection back to the first item whenever the string
 * sender "ChildrenAdded" sends the "Added" message.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Calnorex.Dorvenia.Views.ClientPages.Dorvenia
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ContractPage : ContentPage
    {
        public ContractPage()
        {
            InitializeComponent();

            // Clears any handler from an earlier page under the same literal key, so repeated
            // pages don't stack duplicate scroll callbacks.
            MessagingCenter.Unsubscribe<string>("ChildrenAdded", "Added");
            MessagingCenter.Subscribe<string>("ChildrenAdded", "Added", (sender) =>
            {
                if (sender == "ChildrenAdded")
                {
                    collection.ScrollTo(0, position: ScrollToPosition.MakeVisible, animate: true);
                }
            });
        }
    }
}
