/*
 * Code-behind for a Xamarin.Forms page whose XAML is compiled at build time; the constructor only
 * loads that markup.
 */
namespace Calnorex.Dorvenia.Views.ClientPages.Dorvenia.Operations
{
    using Plugin.CrossPlatformTintedImage.Abstractions;

    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OperationPage : ContentPage
    {
        public OperationPage()
        {
            // Builds the controls declared in the XAML; named elements stay null until this runs.
            InitializeComponent();
        }
    }
}
