/*
 * Downloads reference data page by page from the request service: parcels, varieties, products,
 * quotations and companies. The parcel, product, quotation and company loaders save each page
 * through DatabaseService. The parcel and variety loaders also collect the entries and return them
 * to the caller. Each loader requests page 1, 2 and so on, updates the busy message with the page
 * number, and stops when a page fails the API check, has a null result, is empty, or holds fewer
 * entries than its Limit. Every loader except the variety loader first reads a last-update date
 * from the database and sends it with each page request. Exceptions are logged and shown as a
 * toast, after which the two list-returning loaders return null.
 */
using Calnorex.Dorvenia.Model.BusinessModel;
using Calnorex.Dorvenia.Model.Entities;
using Calnorex.Dorvenia.Services.Interfaces;
using Prism.Navigation;
using PageUpX;
using PageUpX.DataAccess;
using System;
using System.Threading.Tasks;
using Calnorex.Dorvenia.Model.DTOs.Down;
using System.Collections.Generic;
using System.Linq;

namespace Calnorex.Dorvenia.Services
{
    /// <summary>
    /// Service de synchronisation des données avec les référentiels
    /// </summary>
    public partial class SyncService : ISyncService
    {
        /// <summary>
        /// Charge le référentiel parcelle
        /// </summary>
        /// <param name="searchText">Texte à rechercher</param>
        public async Task<IEnumerable<ReferenceAgriParcelleDownDto>> LoadAgriParcelleReferences(string searchText)
        {
            try
            {
                // Collects the entries from every page. It is returned even when a later page
                // fails the API check, so the caller can receive a partial list rather than null.
                List<ReferenceAgriParcelleDownDto> references = new List<ReferenceAgriParcelleDownDto>();

                // Read once before paging, so every page request sends the same date, whatever the
                // per-page database writes below do.
                DateTime? lastUpDate = await DatabaseService.GetAgriParcelleReferencesLastUpdateDate();

                int page = 1;
                bool haveMoreResults = true;

                while (haveMoreResults)
                {
                    // Cleared at the start of each pass. Any path that skips the recomputation
                    // below, such as a null Result, therefore ends the loop.
                    haveMoreResults = false;

                    SetBusyMessage($"Chargement des parcelles ({page})...");

                    DataResult<ReferencesAgriParcelleDownDto> referenceResult = await _requestService.GetAgriParcelleReferences(page, searchText, lastUpDate);

                    // A failed check leaves the loop and keeps the pages already gathered in
                    // references.
                    if (!CheckForApiResult(referenceResult?.ApiResult, "Une erreur est survenue lors de la récupération du référentiel"))
                        break;

                    if (referenceResult?.Result != null)
                    {
                        // An empty or null list adds nothing, but the page is still passed to the
                        // database below.
                        if (referenceResult.Result.References?.Any() == true)
                            references.AddRange(referenceResult.Result.References);

                        //Maj des données
                        await DatabaseService.SetAgriParcelleReferences(referenceResult.Result);

                        // Another page is requested only when this one is non-empty and filled its
                        // Limit. For example, with Limit 50, a page of 50 entries leads to a
                        // request for the next page, and a page of 12 ends the loop. An empty page
                        // always ends it, even when Limit is 0.
                        haveMoreResults = referenceResult.Result.References?.Any() == true
                                            && referenceResult.Result.Limit <= referenceResult.Result.References.Count();
                    }

                    page++;
                }

                return references;
            }
            catch(Exception ex)
            {
                // Exceptions from the request or database calls end up here. The method then falls
                // through to return null, unlike the failed-check path, which returns the list.
                LoggerService.Error(ex: ex);

                //Lance une notification toast permettant à l'utilisateur d'être informer de l'erreur rencontré
                SendToast("Une erreur est survenue lors de la récupération du référentiel");
            }

            return null;
        }

        /// <summary>
        /// Charge le référentiel variete
        /// </summary>
        /// <param name="searchText">Texte à rechercher</param>
        /// <param name="idCulture">Identifiant de la culture</param>
        /// <param name="idSousFiliere">Identifiant de la sous-filière</param>
        public async Task<IEnumerable<ReferenceDownDto>> LoadVarietes(string searchText, long? idCulture, long? idSousFiliere)
        {
            try
            {
                // Unlike the parcel loader, this one sends no last-update date and writes nothing
                // to the database. The entries are only gathered and returned.
                List<ReferenceDownDto> references = new List<ReferenceDownDto>();

                int page = 1;
                // The do-while body runs once before the condition is tested, so this initial
                // false does not prevent the first request.
                bool haveMoreResults = false;

                do
                {
                    haveMoreResults = false;

                    SetBusyMessage($"Chargement des variétés ({page})...");

                    DataResult<ReferencesDownDto> referenceResult = await _requestService.GetVarietes(page, searchText, idCulture, idSousFiliere);

                    // A failed check does not break here. haveMoreResults stays false, so the
                    // while condition ends the loop after page is incremented.
                    if (CheckForApiResult(referenceResult?.ApiResult, "Une erreur est survenue lors de la récupération du référentiel"))
                    {
                        if (referenceResult?.Result != null)
                        {
                            //Met en valeur les variétés secondaires
                            if (referenceResult.Result.References?.Any() == true)
                            {
                                // Select is deferred. ToList forces the lambda to run for each
                                // entry so that IsSecondary is set to true. The list ToList builds
                                // is not kept.
                                referenceResult.Result.References.Select(x =>
                                {
                                    x.IsSecondary = true;
                                    return x;
                                }).ToList();
                                references.AddRange(referenceResult.Result.References);
                            }

                            // Same paging rule as the parcel loader: continue only while a page is
                            // non-empty and holds at least Limit entries.
                            haveMoreResults = referenceResult.Result.References?.Any() == true
                                                && referenceResult.Result.Limit <= referenceResult.Result.References.Count();
                        }
                    }

                    page++;

                } while (haveMoreResults);

                return references;
            }
            catch (Exception ex)
            {
                LoggerService.Error(ex: ex);

                //Lance une notification toast permettant à l'utilisateur d'être informer de l'erreur rencontré
                SendToast("Une erreur est survenue lors de la récupération du référentiel");
            }

            return null;
        }

        /// <summary>
        /// Charge le référentiel produit
        /// </summary>
        public async Task LoadProductReferences()
        {
            try
            {
                // Nothing is accumulated here. Each page goes straight to the database and the
                // method returns no data.
                DateTime? lastUpDate = await DatabaseService.GetProductReferencesLastUpdateDate();

                int page = 1;
                bool haveMoreResults = true;

                while (haveMoreResults)
                {
                    haveMoreResults = false;

                    SetBusyMessage($"Chargement des produits ({page})...");

                    DataResult<ReferencesProductDownDto> referenceResult = await _requestService.GetProductReferences(page, lastUpDate);

                    // Leaving the loop is the end of the method, so a failed check just stops
                    // paging after the pages already stored.
                    if (!CheckForApiResult(referenceResult?.ApiResult, "Une erreur est survenue lors de la récupération du référentiel"))
                        break;

                    if (referenceResult?.Result != null)
                    {
                        //Maj des données
                        await DatabaseService.SetProductReferences(referenceResult.Result);

                        // With Limit 100, a page of 100 products requests the next page, and a
                        // page of 99 stops the loop.
                        haveMoreResults = referenceResult.Result.References?.Any() == true
                                            && referenceResult.Result.Limit <= referenceResult.Result.References.Count();
                    }

                    page++;
                }
            }
            catch (Exception ex)
            {
                // Pages stored before the exception remain written, since each page is saved as
                // soon as it arrives.
                LoggerService.Error(ex: ex);

                //Lance une notification toast permettant à l'utilisateur d'être informer de l'erreur rencontré
                SendToast("Une erreur est survenue lors de la récupération du référentiel");
            }
        }

        /// <summary>
        /// Charge le référentiel cotation
        /// </summary>
        public async Task LoadReferencesCotation()
        {
            try
            {
                // The quotation date is read once before paging and reused for every page.
                DateTime? lastUpDate = await DatabaseService.GetReferencesQuotationLastUpdateDate();

                int page = 1;
                bool haveMoreResults = true;

                while (haveMoreResults)
                {
                    haveMoreResults = false;

                    SetBusyMessage($"Chargement du référentiel cotation ({page})...");

                    DataResult<ReferencesQuotationDownDto> referenceResult = await _requestService.GetReferencesQuotation(page, lastUpDate);

                    // return has the same effect as break here, because nothing runs after the
                    // loop.
                    if (!CheckForApiResult(referenceResult?.ApiResult, "Une erreur est survenue lors de la récupération du référentiel"))
                        return;

                    if (referenceResult?.Result != null)
                    {
                        //Maj des données
                        await DatabaseService.SetReferencesQuotation(referenceResult.Result);

                        // An empty or short page ends the loop once its data has been stored.
                        haveMoreResults = referenceResult.Result.References?.Any() == true
                                            && referenceResult.Result.Limit <= referenceResult.Result.References.Count();
                    }

                    page++;
                }
            }
            catch (Exception ex)
            {
                LoggerService.Error(ex: ex);

                //Lance une notification toast permettant à l'utilisateur d'être informer de l'erreur rencontré
                SendToast("Une erreur est survenue lors de la récupération du référentiel");
            }
        }

        /// <summary>
        /// Charge le référentiel des sociétés ou groupes
        /// </summary>
        public async Task LoadReferenceAssos()
        {
            try
            {
                // The companies' date is fetched before the first request and sent unchanged with
                // every page.
                DateTime? lastUpDate = await DatabaseService.GetCompaniesLastUpdateDate();

                int page = 1;
                bool haveMoreResults = false;

                do
                {
                    // Cleared each pass so that a failed check or a null Result stops the
                    // do-while.
                    haveMoreResults = false;

                    SetBusyMessage($"Chargement du référentiel des associations ({page})...");

                    DataResult<CompaniesDownDto> referenceResult = await _requestService.GetCompanies(page, lastUpDate);

                    if (CheckForApiResult(referenceResult.ApiResult, "Une erreur est survenue lors de la récupération du référentiel"))
                    {
                        // Each company page is written to the database before the continuation
                        // test below.
                        if (referenceResult?.Result != null)
                        {
                            //Maj des données
                            await DatabaseService.SetCompanies(referenceResult.Result);

                            // The loop repeats only when this page's company list is non-empty and
                            // holds at least Limit entries. A failed API check leaves the flag
                            // cleared, which ends the loop.
                            haveMoreResults = referenceResult.Result.Companies?.Any() == true
                                                && referenceResult.Result.Limit <= referenceResult.Result.Companies.Count();
                        }
                    }

                    page++;

                } while (haveMoreResults);
            }
            catch (Exception ex)
            {
                // Any exception raised while requesting or storing a page ends the sync here,
                // leaving the earlier pages stored.
                LoggerService.Error(ex: ex);

                //Lance une notification toast permettant à l'utilisateur d'être informer de l'erreur rencontré
                SendToast("Une erreur est survenue lors de la récupération du référentiel");
            }
        }
    }
}
