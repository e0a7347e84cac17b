/*
 * A CollectionView subclass that adds no behavior; its constructor is empty.
 */
using Xamarin.Forms;

namespace Calnorex.Dorvenia.CustomControls
{
    public class NonScrollableCollectionView : CollectionView
    {
        public NonScrollableCollectionView()
        {


        }
    }
}
