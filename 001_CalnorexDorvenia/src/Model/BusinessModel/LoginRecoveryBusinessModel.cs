/*
 * Holds only the mail address submitted for login recovery.
 */
namespace Calnorex.Dorvenia.Model.BusinessModel
{
    public class LoginRecoveryBusinessModel
    {
        public LoginRecoveryBusinessModel()
        {
        }

        public string Mail { get; set; }
    }
}
