namespace Calnorex.Dorvenia.ViewModels
{
    /// <summary>
    /// Messages the view models send one another through MessagingCenter (the name is the key).
    /// </summary>
    public enum Events
    {
        /// <summary>
        /// The selected farm has changed: the farm-dependent screens reload.
        /// </summary>
        FarmChanged
    }
}
