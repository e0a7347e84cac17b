/*
 * Short French notice texts, each naming what failed. There is a general error, a network notice,
 * and one message for each kind of data whose retrieval failed, such as companies, references,
 * offers, contracts, deliveries, prices or news.
 */
namespace Calnorex.Dorvenia.Commons
{
    public class ToastMessages
    {
        /// <summary>
        /// Differs from DialogMessages.Error only by the missing final period.
        /// </summary>
        public const string Error = "Une erreur est survenue";
        /// <summary>
        /// A shorter form of DialogMessages.InternetData that leaves out the word "internet" and
        /// the final period.
        /// </summary>
        public const string InternetError = "Votre connexion ne vous permet pas de mettre à jour les données";
        /// <summary>
        /// General retrieval failure. The messages below narrow it to one data set; for example,
        /// OffersSyncError covers the offer list and OfferDetailsSyncError covers a single offer's
        /// detail.
        /// </summary>
        public const string SyncError = "Une erreur est survenue lors de la récupération des données";
        public const string CompaniesSyncError = "Une erreur est survenue lors de la récupération des sociétés";
        public const string OperationSyncError = "Une erreur est survenue lors de la récupération des opérations à terme";
        public const string ReferencesSyncError = "Une erreur est survenue lors de la récupération du référentiel";
        public const string MyDatasSyncError = "Une erreur est survenue lors de la récupération des données utilisateur";
        public const string HomeSyncError = "Une erreur est survenue lors de la récupération des données de l'accueil";
        public const string CotationsSyncError = "Une erreur est survenue lors de la récupération des cotations";
        public const string OffersSyncError = "Une erreur est survenue lors de la récupération des offres";
        public const string OfferDetailsSyncError = "Une erreur est survenue lors de la récupération du détail de l'offre";
        public const string ContractsSyncError = "Une erreur est survenue lors de la récupération des contrats";
        public const string DeliveriesSyncError = "Une erreur est survenue lors de la récupération des livraisons";
        public const string SummaryDeliveriesSyncError = "Une erreur est survenue lors de la récupération des synthèses";
        public const string MargingSyncError = "Une erreur est survenue lors de la récupération des marges";
        public const string PricesSyncError = "Une erreur est survenue lors de la récupération des feuilles de prix";
        public const string MarketInfosSyncError = "Une erreur est survenue lors de la récupération des infos  de marché";
        public const string NewsSyncError = "Une erreur est survenue lors de la récupération des actualités";
    }
}
