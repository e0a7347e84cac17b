/*
 * Two content kinds, Json and Image. The default value is Json.
 */
namespace Calnorex.Dorvenia.Commons.Enums
{
    public enum DataSyncContentType
    {
        Json,
        Image
    }
}
