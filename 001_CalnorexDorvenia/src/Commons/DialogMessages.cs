/*
 * French texts for the bodies of user dialogs, kept as constants so screens share one wording.
 * DialogTitle holds titles under the same names for Error, InternetError and ExpiredSession.
 */
namespace Calnorex.Dorvenia.Commons
{
    public class DialogMessages
    {
        public const string Error = "Une erreur est survenue.";
        /// <summary>
        /// Asks the user to check Wi-Fi or mobile data and then press “OK”, so a dialog showing
        /// this text needs a button with that label.
        /// </summary>
        public const string InternetError = "La connexion au réseau internet est obligatoire pour le bon fonctionnement de l’application. Veuillez vérifier que votre Wifi ou vos données mobiles sont activées, puis appuyer sur “OK”";
        public const string InternetFolderError = "Aucune donnée n'est disponible pour ce dossier et votre connexion au réseau internet ne vous permet pas de récupérer les données.";
        public const string ExpiredSession = "Votre session a expiré. Merci de vous reconnecter.";
        public const string MissingRequired = "Veuillez compléter l’ensemble des champs obligatoires.";
        public const string InternetData = "Votre connexion internet ne vous permet pas de mettre à jour les données.";
        public const string InternetSendData = "Votre connexion internet ne vous permet pas d'envoyer le formulaire.";
    }
}
