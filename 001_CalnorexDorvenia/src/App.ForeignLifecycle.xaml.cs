/*
 * Sets up the Prism app: it registers popup services, one shared push manager and three named
 * pages in the container, then loads the XAML and navigates to a nested page stack on
 * initialization, and calls HandleCrossPush on start.
 */
using Calnorex.Dorvenia.PushNotifications;
using Prism;
using Prism.Ioc;
using DryIoc;
using Calnorex.Dorvenia.ViewModels;
using Calnorex.Dorvenia.Views;
using Calnorex.Dorvenia.Views.CustomViews;
using Plugin.FirebasePushNotification;
using Xamarin.Forms;
using Prism.DryIoc;

namespace Calnorex.Dorvenia
{
    public partial class App : PrismApplication
    {
        protected override void RegisterTypes(IContainerRegistry containerRegistry)
        {
            containerRegistry.RegisterPopupNavigationService();
            containerRegistry.RegisterPopupDialogService();
            // As a singleton, every IPushManager resolve shares one PushManager instance.
            containerRegistry.RegisterSingleton<IPushManager, PushManager>();

            containerRegistry
                .RegisterForNavigation<NavigationPage>(NavigationPageViewModel.NavigationPageName)
                .RegisterForNavigation<MasterDetailPage, MasterDetailPageViewModel>(MasterDetailPageViewModel.MasterDetailPageName)
                .RegisterForNavigation<TablePage, TablePageViewModel>(TablePageViewModel.TablePageName);

            containerRegistry.RegisterObsolete();
        }

        protected override void OnInitialized()
        {
            // Loads the XAML first, so app resources exist before any page is built.
            InitializeComponent();

            // Segments nest left to right, so the NavigationPage hosts the MasterDetailPage, which
            // shows TablePage. Each name must match a registration above.
            NavigationService.NavigateAsync($"{NavigationPageViewModel.NavigationPageName}/{MasterDetailPageViewModel.MasterDetailPageName}/{TablePageViewModel.TablePageName}");
        }


        protected override void OnStart()
        {
            HandleCrossPush();
        }

        protected override void OnSleep()
        {
        }

        protected override void OnResume()
        {
        }
    }
}
