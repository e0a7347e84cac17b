using Calnorex.Dorvenia.Droid.Helpers;
using Calnorex.Dorvenia.Droid.Services;
using Calnorex.Dorvenia.Helpers;
using Calnorex.Dorvenia.Helpers.Interfaces;
using Calnorex.Dorvenia.Services.Interfaces;
using Prism;
using Prism.Ioc;
using Xamarin.Forms;

namespace Calnorex.Dorvenia.Droid
{
    /// <summary>
    /// Registers the Android implementations of the shared app's platform services, as singletons;
    /// given to the App by the Android host.
    /// </summary>
    public class PlatformInitializer : IPlatformInitializer
    {
        public void RegisterTypes(IContainerRegistry containerRegistry)
        {
            containerRegistry.RegisterSingleton<IEncryptionHelper, EncryptionHelper>();
            containerRegistry.RegisterSingleton<IDataTransferStackService, ThreadedDataTransferStackService>();
            containerRegistry.RegisterSingleton<IDeviceHelper, DeviceHelper>();
            containerRegistry.RegisterSingleton<IClientHandlerService, ClientHandlerService>();
            containerRegistry.RegisterSingleton<IDataConnectionHelper, DataConnectionHelper>();

            // ThemeManager asks DependencyService for the status bar, the view models the container.
            var statusBarStyleManager = new StatusBarStyleManager();
            DependencyService.RegisterSingleton<IStatusBarStyleManager>(statusBarStyleManager);
            containerRegistry.RegisterInstance<IStatusBarStyleManager>(statusBarStyleManager);
        }
    }
}
