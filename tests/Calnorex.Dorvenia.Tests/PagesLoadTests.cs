using System;
using System.Collections.Generic;
using System.Linq;
using Prism.Ioc;
using Prism.Navigation;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Xunit;

namespace Calnorex.Dorvenia.Tests
{
    /// <summary>
    /// Every page the app navigates to, and every dialog, loads its XAML and resources with its
    /// view model.
    /// </summary>
    [Collection("App")]
    public class PagesLoadTests
    {
        /// <summary>
        /// LoadingPage is left to the login test: it starts the sync and navigates on its own.
        /// </summary>
        private static readonly string[] _pages =
        {
            "AuthenticationPage", "QrcodePage", "HomePage", "MenuPage", "FoldersPage", "CotationsPage",
            "AgriQuotationDetails", "MarketInformations", "Prices", "MargePage", "Contracts", "AgriContractPage", "Deliveries",
            "TcDeliveries", "DeliveriesSummary", "OperationPage", "MyData", "OffersPage", "OffersByCerealsPage",
            "OfferSubscriptionPage", "OfferSubscriptionSummaryPage", "BLFormStep1Page", "BLFormStep2Page", "CeretraceFormUser",
            "PdfReader", "ImagePage", "SettingsPage",
            "MyTabbedPage?createTab=HomePage&createTab=MarketInformations&createTab=MyData&createTab=OffersPage&createTab=FoldersPage&createTab=Prices"
        };

        [Fact]
        public void EveryPageAndDialogLoads()
        {
            var failed = new List<string>();
            AppSession.Run(async () =>
            {
                var app = AppSession.Start();
                await AppSession.Until(() => app.MainPage is NavigationPage);
                var navigation = (INavigationService)app.GetType().GetProperty("NavigationService", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public).GetValue(app);
                foreach (var name in _pages)
                {
                    var result = await navigation.NavigateAsync("/NavigationPage/" + name);
                    if (!result.Success || AppSession.CurrentPage?.BindingContext == null)
                        failed.Add($"{name}: {result.Exception?.GetBaseException().Message ?? "no view model"}");
                }

                foreach (var type in typeof(App).Assembly.GetTypes().Where(x => !x.IsAbstract && typeof(PopupPage).IsAssignableFrom(x)))
                {
                    try
                    {
                        var constructor = type.GetConstructors().First();
                        constructor.Invoke(constructor.GetParameters().Select(x => Argument(app, x.ParameterType)).ToArray());
                    }
                    catch (Exception ex)
                    {
                        failed.Add($"{type.Name}: {ex.GetBaseException().Message}");
                    }
                }
            });
            Assert.Empty(failed);
        }

        private static object Argument(App app, Type type)
        {
            if (type == typeof(string))
                return "Texte";
            if (type.IsInterface && type.Namespace.StartsWith("Calnorex"))
                return app.Container.Resolve(type);
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(IEnumerable<>))
                return Activator.CreateInstance(typeof(List<>).MakeGenericType(type.GetGenericArguments()));
            return type.IsValueType ? Activator.CreateInstance(type) : null;
        }
    }
}
