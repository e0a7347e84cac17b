using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace Calnorex.Dorvenia.Views.ClientPages.Dorvenia
{
    [XamlFilePath("Views/ClientPages/Dorvenia/Deliveries/DeliveriesAgriPage.xaml")]
    public partial class DeliveriesAgriPage : ContentPage
    {
    }
}
