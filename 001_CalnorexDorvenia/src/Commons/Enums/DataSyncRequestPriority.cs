/*
 * The explicit values 0 to 2 make a numeric comparison rank High above Normal above Low.
 */
namespace Calnorex.Dorvenia.Commons.Enums
{
    public enum DataSyncRequestPriority
    {
        Low = 0,
        Normal = 1,
        High = 2
    }
}
