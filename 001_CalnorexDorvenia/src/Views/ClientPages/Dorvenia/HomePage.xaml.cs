/*
 * Code-behind for a home page that, whenever the carousel layout's IsVisible changes, sizes it
 * from the bound view model's IsCarouselPermission flag.
 */
using System.ComponentModel;
using Calnorex.Dorvenia.ViewModels;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Calnorex.Dorvenia.Views.ClientPages.Dorvenia
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HomePage : ContentPage
    {
        public HomePage()
        {
            InitializeComponent();
        }

        private void StackLayoutCarousel_OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "IsVisible")
            {
                // BindingContext must be a HomePageViewModel or the cast throws. Pixel height
                // divided by density gives device-independent units, then a 3.5 share: 2400 px at
                // density 3 gives 800, so about 228.6.
                if (((HomePageViewModel)BindingContext).IsCarouselPermission)
                    StackLayoutCarousel.HeightRequest = DeviceDisplay.MainDisplayInfo.Height / DeviceDisplay.MainDisplayInfo.Density /3.5;
                else
                    StackLayoutCarousel.HeightRequest = 0;
            }
        }
    }
}
