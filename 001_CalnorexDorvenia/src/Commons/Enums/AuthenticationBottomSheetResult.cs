/*
 * Holds Password, Fingerprint or ForgotPassword. An unassigned value equals Password, the first
 * member.
 */
namespace Calnorex.Dorvenia.Commons.Enums
{
    public enum AuthenticationBottomSheetResult
    {
        Password,
        Fingerprint,
        ForgotPassword
    }
}
