/*
 * Page names and composed routes used for navigation, kept as string constants. Most values equal
 * a page name but differ from their member names; for example, Cotations is "CotationsPage",
 * Margin is "MargePage", and the Ceretrace form steps are "BLFormStep1Page" and "BLFormStep2Page".
 */
namespace Calnorex.Dorvenia.Commons
{
    public class NavigationKey
    {
        /// <summary>
        /// Built from constants declared further down, which C# allows for consts. The result is
        /// "/NavigationPage/AuthenticationPage", a route with a leading slash and two segments.
        /// </summary>
        public const string NavigationAuthenticationPage = "/" + NavigationPage + "/" + AuthenticationPage;
        public const string NavigationHomePage = "/" + NavigationPage + "/" + HomePage;
        public const string TabbedPage = "MyTabbedPage";
        public const string LoadingPage = "LoadingPage";
        public const string NavigationPage = "NavigationPage";
        public const string AuthenticationPage = "AuthenticationPage";
        public const string QrcodePage = "QrcodePage";
        public const string HomePage = "HomePage";
        public const string MenuPage = "MenuPage";
        public const string FoldersPage = "FoldersPage";
        public const string Cotations = "CotationsPage";
        /// <summary>
        /// Holds the same text as FoldersPage, so both constants name one page.
        /// </summary>
        public const string Folders = "FoldersPage";
        public const string MyData = "MyData";
        public const string Deliveries = "Deliveries";
        public const string TcDeliveries = "TcDeliveries";
        public const string MarketInformations = "MarketInformations";
        public const string Contracts = "Contracts";
        public const string Prices = "Prices";
        public const string Market = "";
        public const string OperationPage = "OperationPage";
        public const string PdfReader = "PdfReader";
        public const string AgriQuotationDetails = "AgriQuotationDetails";
        public const string AgriContractPage = "AgriContractPage";
        public const string Margin = "MargePage";
        public const string DeliveriesSummary = "DeliveriesSummary";
        public const string SettingsPage = "SettingsPage";
        public const string ImagePage = "ImagePage";
        public const string Offers = "OffersPage";
        public const string OffersByCereals = "OffersByCerealsPage";
        public const string OfferSubscription = "OfferSubscriptionPage";
        public const string OfferSubscriptionSummary = "OfferSubscriptionSummaryPage";
        public const string CeretraceFormStep1 = "BLFormStep1Page";
        public const string CeretraceFormStep2 = "BLFormStep2Page";
        public const string CeretraceFormUser = "CeretraceFormUser";
    }
}
