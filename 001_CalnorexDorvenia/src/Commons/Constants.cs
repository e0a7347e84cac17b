namespace Calnorex.Dorvenia.Commons
{
    /// <summary>
    /// Names that senders pass with <c>nameof</c> to MessagingCenter: the member names are the
    /// message names the screens subscribe to (see <see cref="MessagingCenterKey"/>).
    /// </summary>
    public static class Constants
    {
        /// <summary>
        /// Sender names: one for each screen function that listens.
        /// </summary>
        public static class FunctionnalitiesNames
        {
            public const string HomeRefresh = MessagingCenterKey.HomeRefresh;
            public const string Toast = MessagingCenterKey.Toast;
            public const string BusyMessage = MessagingCenterKey.BusyMessage;
            public const string Progress = MessagingCenterKey.Progress;
        }

        /// <summary>
        /// Message names sent to those functions.
        /// </summary>
        public static class ToastMessages
        {
            public const string Load = nameof(Load);
            public const string Send = nameof(Send);
            public const string Set = nameof(Set);
        }
    }
}
