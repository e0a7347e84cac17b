/*
 * French dialog title texts as constants. Error, InternetError and ExpiredSession share their
 * names with the message bodies in DialogMessages.
 */
namespace Calnorex.Dorvenia.Commons
{
    public class DialogTitle
    {
        public const string Info = "Information";
        public const string Error = "Erreur";
        public const string Success = "Succès";
        public const string InternetError = "Connexion à internet obligatoire";
        public const string ExpiredSession = "Session expirée";
        public const string AppUpdate = "Mise à jour";

    }
}
