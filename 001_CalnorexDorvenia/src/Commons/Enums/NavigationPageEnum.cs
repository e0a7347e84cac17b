/*
 * Navigation targets numbered implicitly from 0 (Authentication) to 25 (CeretraceUser). Inserting
 * a member shifts the number of every later member, which matters wherever these values are stored
 * or compared as integers.
 */
namespace Calnorex.Dorvenia.Commons.Enums
{
    public enum NavigationPageEnum
    {
        Authentication,
        Home,
        HomeFromAuth,
        Menu,
        Folders,
        PrivateInformations,
        Settings,
        Logout,
        QrCode,
        Contracts,
        Offers,
        MyData,
        Deliveries,
        DeliveriesSummary,
        Cotations,
        OffersByCereals,
        OfferSubscription,
        OfferSubscriptionSummary,
        TcDeliveries,
        Market,
        Prices,
        Margin,
        AgriContract,
        Operation,
        Ceretrace,
        CeretraceUser
    }
}
