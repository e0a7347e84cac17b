/*
 * Loads the page's XAML markup at runtime and stores the element named "ContentPage" in a private
 * field of the same type.
 */
using Prism.Navigation;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Calnorex.Dorvenia.Views.ClientPages.Dorvenia
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OffersByCerealsPage : ContentPage
    {
        private void __InitComponentRuntime()
        {
			global::Xamarin.Forms.Xaml.Extensions.LoadFromXaml(this, typeof(OffersByCerealsPage));
			// Must follow LoadFromXaml, because the named element exists only after the markup has
			// been loaded into this page.
			ContentPage = this.FindByName<ContentPage>("ContentPage");
		}
		[global::System.CodeDom.Compiler.GeneratedCode("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
		private global::Xamarin.Forms.ContentPage ContentPage;
	}
}
