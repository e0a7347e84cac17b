/*
 * Relative server API paths kept as string constants, so every request builds its path from one
 * place. A few paths are composed from others at compile time, so changing a base segment also
 * moves every path built from it.
 */
namespace Calnorex.Dorvenia.Commons
{
    public class ApiEndpoints
    {
        public const string MajApp = "/api/MajApp";
        public const string Auth = "/api/Auth";
        /// <summary>
        /// Built from Auth at compile time, giving "/api/Auth/refresh"; the two reset constants
        /// below are built the same way.
        /// </summary>
        public const string RefreshToken = Auth + "/refresh";
        public const string ReinitializePassword = Auth + "/ResetPassword";
        public const string ReinitializeLogin = Auth + "/ResetPassword";
        public const string Identification = "/api/Identification";
        public const string Companies = "/api/Societe";
        public const string MyData = "/api/mesDonnees";
        public const string References = "/api/Referentiel";
        public const string ReferenceUpdates = "/api/datesMaj";
        public const string Parcelles = "/api/Parcelle/Reference";
        public const string Varietes = "/api/Variete";
        public const string Products = "/api/Produit/Reference";
        public const string ReferencesQuotation = "/api/Cotation/Reference";
        public const string HomePage = "/api/accueil";
        public const string Documents = "/api/Documents";
        /// <summary>
        /// Sits under the DeliveryAgri path but is written out in full, so renaming DeliveryAgri
        /// does not move it. ContractsTC under Contracts works the same way, and FeuillePrix and
        /// Marges share the /api/TCOnly prefix.
        /// </summary>
        public const string DeliveryTC = "/api/Livraison/TC";
        public const string DeliveryAgri = "/api/Livraison";
        public const string DeliveriesSummary = "/api/synthese";
        public const string Quotations = "/api/Cotation";
        public const string Offers = "/api/Offres";
        public const string Cards = "/api/cartes";
        public const string Contracts = "/api/Contrat";
        public const string ContractsTC = "/api/Contrat/TC";
        public const string OperationTerme = "/api/OperationTerme";
        public const string FeuillePrix = "/api/TCOnly/FeuillePrix";
        public const string Marges = "/api/TCOnly/Marges";
        public const string Ceretrace = "/api/Ceretrace";
        public const string CeretraceUser = "/api/Ceretrace/User";
    }
}
