/*
 * Four request methods; Post exists only as PostJson. The default value is Get.
 */
namespace Calnorex.Dorvenia.Commons.Enums
{
    public enum DataSyncHttpMethod
    {
        Get,
        PostJson,
        Put,
        Patch
    }
}
