/*
 * Four dialog results. An unassigned value equals Cancel, which is numbered 0.
 */
namespace Calnorex.Dorvenia.Commons.Enums
{
    public enum CeretraceDialogResult
    {
        Cancel,
        OK,
        Confirm,
        KO
    }
}
