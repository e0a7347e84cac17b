/*
 * Refreshes locally stored reference and business data by comparing the dates the server reports
 * against the dates of the local copies. SyncIfNeeded asks the request service for one last-update
 * entry per data type. For each entry it picks a DatabaseService query for the local date, a
 * truncate delegate and a loader delegate. Several types are handled only when IsUserTC is false,
 * one only when it is true, and contracts and deliveries pick different loaders or tables
 * depending on it. Each resolved set is handed to LoadIfNeeded with the server date, and any
 * exception ends the whole pass, is logged and shows a toast.
 */
using Calnorex.Dorvenia.Commons.Enums;
using Calnorex.Dorvenia.Helpers;
using Calnorex.Dorvenia.Model;
using Calnorex.Dorvenia.Model.BusinessModel;
using Calnorex.Dorvenia.Services.Interfaces;
using Sharpnado.Tasks;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Calnorex.Dorvenia.Services
{
    public partial class SyncService : ISyncService
    {
        /// <summary>
        /// For each type of datas we check the updated at date and if needed we reload the local datas.
        /// </summary>
        public async Task SyncIfNeeded()
        {
            // The single try wraps the request and the entire loop, so an exception in any one
            // type's lookup stops processing of every remaining entry in that pass rather than
            // skipping just that type.
            try
            {
                // One call returns the server's last-update dates for all data types; nothing is
                // loaded here yet, only the dates used to decide what to reload.
                var lastUpdatesResult = await _requestService.GetReferencesUpdates();

                // The null-conditional passes a null ApiResult when the whole response is null;
                // CheckForApiResult also receives the message for the failure case, and the rest
                // of the pass runs only when it returns true.
                if (CheckForApiResult(lastUpdatesResult?.ApiResult, "Une erreur est survenue lors de la récupération du référentiel"))
                {
                    // Comparing with true folds a null Result, a null LastUpdates list and an
                    // empty list into the same case: nothing is synced and no error is raised.
                    if (lastUpdatesResult.Result?.LastUpdates?.Any() == true)
                    {
                        foreach (var lastUpdate in lastUpdatesResult.Result.LastUpdates)
                        {
                            // Declared inside the loop so a date or delegate from a previous entry
                            // can never carry over into an entry whose case assigns nothing.
                            DateTime? currentDateTime = null;
                            // Stays null for type names with no matching case and for cases gated
                            // out by the user kind; the null check after the switch relies on that
                            // to skip the entry.
                            Func<Task> loadFunction = null;
                            // The truncate step for the local table. It is handed to LoadIfNeeded
                            // together with the loader so that stale rows can be cleared before a
                            // reload.
                            Func<Task> truncateFunction = null;
                            var type = lastUpdate.Type;
                            // Server-side date for this type, handed to LoadIfNeeded together with
                            // the local date read in the switch.
                            var lastDate = lastUpdate.UpdatedAt;
                            // Lower-casing makes the match case-insensitive, e.g. an entry typed
                            // "Culture" or "CULTURE" becomes "culture" and selects
                            // ReferenceType.Culture. A null Type throws here and ends the pass
                            // through the outer catch.
                            var itemTypeLower = type.ToLower();
                            // Each case awaits the local date right away but only wraps truncate
                            // and load in lambdas, so neither of those runs here; they run only if
                            // LoadIfNeeded invokes them.
                            switch (itemTypeLower)
                            {
                                case "societe":
                                    currentDateTime = await DatabaseService.GetCompaniesLastUpdateDate();
                                    truncateFunction = () => DatabaseService.TruncateCompanies();
                                    loadFunction = () => LoadCompanies(); ;
                                    break;
                                // Distinct from the later "cotations" case: this one targets the
                                // quotation references table, the later one the quotation detail
                                // table.
                                case "referencecotation":
                                    currentDateTime = await DatabaseService.GetReferencesQuotationLastUpdateDate();
                                    truncateFunction = () => DatabaseService.TruncateReferencesQuotation();
                                    loadFunction = () => LoadReferencesCotation();
                                    break;
                                // These generic reference types share one table API and differ
                                // only by the ReferenceType argument passed to the date, truncate
                                // and load calls.
                                case "culture":
                                    currentDateTime = await DatabaseService.GetReferencesLastUpdateDate(ReferenceType.Culture);
                                    truncateFunction = () => DatabaseService.TruncateReferences(ReferenceType.Culture);
                                    loadFunction = () => LoadReferences(ReferenceType.Culture);
                                    break;
                                case "action":
                                    currentDateTime = await DatabaseService.GetReferencesLastUpdateDate(ReferenceType.Action);
                                    truncateFunction = () => DatabaseService.TruncateReferences(ReferenceType.Action);
                                    loadFunction = () => LoadReferences(ReferenceType.Action);
                                    break;
                                case "typeproprieteoffre":
                                    currentDateTime = await DatabaseService.GetReferencesLastUpdateDate(ReferenceType.OffreProperty);
                                    truncateFunction = () => DatabaseService.TruncateReferences(ReferenceType.OffreProperty);
                                    loadFunction = () => LoadReferences(ReferenceType.OffreProperty);
                                    break;
                                case "typeoffre":
                                    currentDateTime = await DatabaseService.GetReferencesLastUpdateDate(ReferenceType.Offre);
                                    truncateFunction = () => DatabaseService.TruncateReferences(ReferenceType.Offre);
                                    loadFunction = () => LoadReferences(ReferenceType.Offre);
                                    break;
                                case "typeproduit":
                                    currentDateTime = await DatabaseService.GetReferencesLastUpdateDate(ReferenceType.PhytoProduct);
                                    truncateFunction = () => DatabaseService.TruncateReferences(ReferenceType.PhytoProduct);
                                    loadFunction = () => LoadReferences(ReferenceType.PhytoProduct);
                                    break;
                                case "commune":
                                    //Not for user TC
                                    if (!_preferencesHelper.IsUserTC)
                                    {
                                        currentDateTime = await DatabaseService.GetAgriReferencesLastUpdateDate(AgriReferenceType.Commune);
                                        truncateFunction = () => DatabaseService.TruncateAgriReferences(AgriReferenceType.Commune);
                                        loadFunction = () => LoadAgriReferences(AgriReferenceType.Commune);
                                    }

                                    // When IsUserTC is true the block is skipped, loadFunction
                                    // stays null and the entry is ignored even though the server
                                    // reported a date; the same holds for every other gated case.
                                    break;
                                case "site":
                                    //Not for user TC
                                    if (!_preferencesHelper.IsUserTC)
                                    {
                                        currentDateTime = await DatabaseService.GetAgriReferencesLastUpdateDate(AgriReferenceType.Site);
                                        truncateFunction = () => DatabaseService.TruncateAgriReferences(AgriReferenceType.Site);
                                        loadFunction = () => LoadAgriReferences(AgriReferenceType.Site);
                                    }

                                    break;
                                case "filiere":
                                    //Not for user TC
                                    if (!_preferencesHelper.IsUserTC)
                                    {
                                        currentDateTime = await DatabaseService.GetAgriReferencesLastUpdateDate(AgriReferenceType.Filiere);
                                        truncateFunction = () => DatabaseService.TruncateAgriReferences(AgriReferenceType.Filiere);
                                        loadFunction = () => LoadAgriReferences(AgriReferenceType.Filiere);
                                    }

                                    break;
                                case "parcelle":
                                    //Not for user TC
                                    if (!_preferencesHelper.IsUserTC)
                                    {
                                        // Unlike commune, site and filiere, parcels are not
                                        // selected through AgriReferenceType but through their own
                                        // date, truncate and load methods.
                                        currentDateTime = await DatabaseService.GetAgriParcelleReferencesLastUpdateDate();
                                        truncateFunction = () => DatabaseService.TruncateAgriParcelleReferences();
                                        loadFunction = () => LoadAgriParcelleReferences();
                                    }

                                    break;
                                case "produit":
                                    currentDateTime = await DatabaseService.GetProductReferencesLastUpdateDate();
                                    truncateFunction = () => DatabaseService.TruncateProductReferences();
                                    loadFunction = () => LoadProductReferences();
                                    break;
                                case "accueil":
                                    currentDateTime = await DatabaseService.GetHomePageLastUpdateDate();
                                    truncateFunction = () => DatabaseService.TruncateHomePage();
                                    loadFunction = () => LoadHomePage();
                                    break;
                                case "cotations":
                                    currentDateTime = await DatabaseService.GetQuotationsDetailLastUpdateDate();
                                    truncateFunction = () => DatabaseService.TruncateQuotationsDetail();
                                    loadFunction = () => LoadQuotations();
                                    break;
                                case "contrats":
                                    {
                                        // Contracts share one local date and one truncate for both
                                        // user kinds; only the loader differs.
                                        currentDateTime = await DatabaseService.GetContractsLastUpdate();

                                        // The loader is chosen when the entry is processed, so the
                                        // delegate handed to LoadIfNeeded already points at the TC
                                        // or non-TC loader regardless of later preference changes.
                                        Func<Task> func;
                                        if (_preferencesHelper.IsUserTC)
                                            func = () => LoadContractsTC();
                                        else
                                            func = () => LoadContracts();

                                        loadFunction = func;

                                        truncateFunction = () => DatabaseService.TruncateContracts();
                                    }

                                    break;
                                case "livraisons":
                                    // Deliveries keep separate local tables per user kind, so the
                                    // date, loader and truncate switch together; mixing them would
                                    // compare one table's date and reload another.
                                    if (_preferencesHelper.IsUserTC)
                                    {
                                        // User TC
                                        currentDateTime = await DatabaseService.GetDeliveriesTCLastUpdateDate();
                                        loadFunction = () => LoadDeliveriesTC();
                                        truncateFunction = () => DatabaseService.TruncateDeliveriesTC();
                                    }
                                    else
                                    {
                                        // User Agri
                                        currentDateTime = await DatabaseService.GetDeliveriesAgriLastUpdateDate(_preferencesHelper.SelectedDefaultHarvestYear);
                                        // The local date above is read for
                                        // SelectedDefaultHarvestYear, whereas this loader and the
                                        // truncate take no year argument.
                                        loadFunction = () => LoadAgriDeliveries();
                                        truncateFunction = () => DatabaseService.TruncateDeliveriesAgri();
                                    }

                                    break;
                                case "offres":
                                    //Not for user TC
                                    if (!_preferencesHelper.IsUserTC)
                                    {
                                        // As with agricultural deliveries, offers, operations and
                                        // summaries read their local date for the selected harvest
                                        // year while their loaders and truncates take none.
                                        currentDateTime = await DatabaseService.GetOffersLastUpdateDate(_preferencesHelper.SelectedDefaultHarvestYear);
                                        loadFunction = () => LoadOffers();
                                        truncateFunction = () => DatabaseService.TruncateOffers();
                                    }

                                    break;
                                case "operations":
                                    //Not for user TC
                                    if (!_preferencesHelper.IsUserTC)
                                    {
                                        currentDateTime = await DatabaseService.GetOperationsLastUpdateDate(_preferencesHelper.SelectedDefaultHarvestYear);
                                        loadFunction = () => LoadOperations();
                                        truncateFunction = () => DatabaseService.TruncateOperations();
                                    }

                                    break;
                                case "synthese":
                                    //Not for user TC
                                    if (!_preferencesHelper.IsUserTC)
                                    {
                                        currentDateTime = await DatabaseService.GetSummaryDeliveriesLastUpdateDate(_preferencesHelper.SelectedDefaultHarvestYear);
                                        loadFunction = () => LoadDeliverySummaries();
                                        truncateFunction = () => DatabaseService.TruncateSummaryDeliveries();
                                    }

                                    break;
                                // The reverse of the surrounding gates: price sheets are synced
                                // only when IsUserTC is true and ignored otherwise.
                                case "feuilleprix":
                                    // User TC
                                    if (_preferencesHelper.IsUserTC)
                                    {
                                        currentDateTime = await DatabaseService.GetPricesLastUpdateDate();
                                        loadFunction = () => LoadPrices();
                                        truncateFunction = () => DatabaseService.TruncatePrices();
                                    }

                                    break;
                                case "mesdonnees":
                                    //Not for user TC
                                    if (!_preferencesHelper.IsUserTC)
                                    {
                                        currentDateTime = await DatabaseService.GetMyDatasLastUpdateDate();
                                        loadFunction = () => LoadMyData();
                                        truncateFunction = () => DatabaseService.TruncateMyDatas();
                                    }

                                    break;
                                // News items live in the shared cards storage, so truncation is
                                // limited to cards of type MarketInfo and other card types are not
                                // passed to the truncate.
                                case "actus":
                                    currentDateTime = await DatabaseService.GetMarketInfosLastUpdateDate();
                                    loadFunction = () => LoadMarketInformations();
                                    truncateFunction = () => DatabaseService.TruncateCards(CardTypeEnum.MarketInfo);
                                    break;
                            }

                            // Entries with an unknown type or gated out by the user kind reach
                            // here with a null loader and are skipped. LoadIfNeeded gets the
                            // server date, the local date (nullable by type) and both delegates.
                            if (loadFunction != null)
                                LoadIfNeeded(lastDate, currentDateTime, loadFunction, truncateFunction);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Only the exception is logged, with no message; failures from the request, the
                // local date queries or the switch all end up here.
                LoggerService.Error(null, ex);
                // The user sees the same message used for a failed API result, so a local failure
                // and a server failure look alike on screen.
                SendToast("Une erreur est survenue lors de la récupération du référentiel");
            }

        }
    }
}
