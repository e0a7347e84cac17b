/*
 * Three values: NoNew, Optional and Mandatory. An unassigned value equals NoNew.
 */
namespace Calnorex.Dorvenia.Commons.Enums
{
    public enum AppMajStateEnum
    {
        NoNew,
        Optional,
        Mandatory
    }
}
