/*
 * String keys for messages exchanged between parts of the app, each equal to its member name; for
 * example, HomeRefresh is "HomeRefresh". Referencing these constants instead of retyping the
 * literals keeps both ends of a message on the same text.
 */
using System;

namespace Calnorex.Dorvenia.Commons
{
    public class MessagingCenterKey
    {
        public const string Toast = "Toast";
        public const string BusyMessage = "BusyMessage";
        public const string Progress = "Progress";
        public const string FinishSession = "FinishSession";
        public const string HomeRefresh = "HomeRefresh";
        public const string HomeResume = "HomeResume";
        public const string QuotationResume = "QuotationResume";
        public const string PricesResume = "PricesResume";
        public const string TabsResume = "TabsResume";
        public const string OnResume = "OnResume";
        public const string ChildrenAdded = "ChildrenAdded";
        public const string SelectedActu = "SelectedActu";
        public const string Home = "Home";

    }
}
