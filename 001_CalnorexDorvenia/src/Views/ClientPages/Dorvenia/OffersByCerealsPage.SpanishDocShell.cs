using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Calnorex.Dorvenia.Views.ClientPages.Dorvenia
{
   /// <summary>
   /// Vista que muestra los cereales disponibles a los que nuestra empresa les puede comprar.
   /// </summary>
   [XamlCompilation(XamlCompilationOptions.Compile)]
   public partial class OffersByCerealsPage : ContentPage
   {
   }
}
