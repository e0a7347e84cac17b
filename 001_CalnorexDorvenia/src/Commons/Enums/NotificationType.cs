/*
 * Three notification modes. An unassigned value is Normal, which is numbered 0.
 */
namespace Calnorex.Dorvenia.Commons.Enums
{
    public enum NotificationType
    {
        Normal,
        Silent,
        Mix
    }
}
