/*
 * Page code-behind that loads its XAML layout and clears each collection view selection as soon as
 * it is made.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Calnorex.Dorvenia.Views.ClientPages.Dorvenia
{
    public partial class MyDataPage : ContentPage
    {
        public MyDataPage()
        {
            InitializeComponent();
        }

        void CollectionView_SelectionChanged(System.Object sender, Xamarin.Forms.SelectionChangedEventArgs e)
        {
            // Clearing the selection means tapping the same item again raises the event anew.
            if (sender is CollectionView collectionView) collectionView.SelectedItem = null;
        }
    }
}
