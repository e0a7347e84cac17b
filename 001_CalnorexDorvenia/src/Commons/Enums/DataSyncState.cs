/*
 * Three sync states. An unassigned value is Synched, which is numbered 0.
 */
namespace Calnorex.Dorvenia.Commons.Enums
{
    public enum DataSyncState
    {
        Synched,
        AwaitingForSynchronization,
        Error
    }
}
