/*
 * Builds request routes for a remote API and sends them through the injected data connection
 * helper, returning typed results to callers. Almost every route starts with the entity id read
 * from preferences, then adds query parameters such as page, harvest year, limit and last-update
 * date. A company filter comes from the selected-farm preference or the stored user company list
 * through _companyIds and AddCompanyIdsIfNeeded. Read calls use GET; writes serialize an upload
 * DTO to JSON with Newtonsoft and send it with PUT. The Get...StackEntity methods build the same
 * PUT request as a stack item for later sending instead of sending it. Exceptions are logged under
 * the method's name and turned into a fallback result instead of being rethrown.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Calnorex.Dorvenia.Commons;
using Calnorex.Dorvenia.Commons.Enums;
using Calnorex.Dorvenia.Helpers;
using Calnorex.Dorvenia.Helpers.Interfaces;
using Calnorex.Dorvenia.Model.BusinessModel;
using Calnorex.Dorvenia.Model.DTOs;
using Calnorex.Dorvenia.Model.DTOs.Down;
using Calnorex.Dorvenia.Model.DTOs.Up;
using Calnorex.Dorvenia.Model.Entities;
using Calnorex.Dorvenia.Model.EntityWrappers;
using Calnorex.Dorvenia.Services.Interfaces;
using Calnorex.Dorvenia.Views.CustomViews.FormViews;
using Newtonsoft.Json;
using PageUpX.Core.Log;
using Xamarin.Essentials;

namespace Calnorex.Dorvenia.Services
{
    /// <summary>
    /// Every public method wraps its work in try/catch, logs any exception with the method name as
    /// context, and returns a fallback value: NoNew, false, null, or a DataResult carrying only
    /// ApiResult.Exception or ApiResult.ApiError. The fallback code differs from method to method,
    /// so callers that inspect it should check which one each method uses.
    /// </summary>
    public class RequestService : IRequestService
    {
        #region fields
        /// <summary>
        /// The logger, the data connection helper and the preferences helper are injected once and
        /// shared by every request method; the preferences helper supplies the entity id, selected
        /// folder, harvest year and company list that shape the routes.
        /// </summary>
        private readonly IPuxLogger _puxLogger;
        private readonly IDataConnectionHelper _dataConnectionHelper;
        private readonly IPreferencesHelper _preferencesHelper;
        #endregion
        #region properties
        /// <summary>
        /// Recomputed from preferences on every read, so two reads in one method can see different
        /// values if preferences change in between. A non-zero SelectedFarmId wins and yields a
        /// one-element list. Otherwise UserCompanyIds is split on '-', so "12-34" gives [12, 34].
        /// Null means no company filter at all.
        /// </summary>
        private System.Collections.Generic.IEnumerable<long> _companyIds
        {
            get
            {
                // Preferences.Get with a 0L default returns 0 when the key is absent, so zero is
                // treated as "no farm selected" and falls through to the user company list.
                if (Preferences.Get("SelectedFarmId", 0L) != 0L)
                {
                    return new System.Collections.Generic.List<long>() { Preferences.Get("SelectedFarmId", 0L)};
                }
                else if (!string.IsNullOrEmpty(_preferencesHelper.UserCompanyIds)) 
                {
                    // long.Parse throws on any segment that is not a number, including an empty
                    // one from "12--34" or a trailing dash; the calling method's catch then turns
                    // that into its error result.
                    return _preferencesHelper.UserCompanyIds.Split('-').Select(x => long.Parse(x)).ToList();
                }
                else
                {
                    return null;
                }
            }
        }
        #endregion

        #region ctor
        /// <summary>
        /// Dependencies are stored as given; every method below relies on all three being set.
        /// </summary>
        public RequestService(IPuxLogger puxLogger, IDataConnectionHelper dataConnectionHelper, IPreferencesHelper preferencesHelper)
        {
            _puxLogger = puxLogger;
            _dataConnectionHelper = dataConnectionHelper;
            _preferencesHelper = preferencesHelper;
        }
        #endregion

        #region methods
        /// <summary>
        /// Maps the server's update check onto the app's three update states. Only UpgradeRequired
        /// and UpgradeOptionnal trigger an update. A null response, any other ApiResult and any
        /// exception all give NoNew, so a failed check never forces an update.
        /// </summary>
        public async Task<AppMajStateEnum> GetAppMajState(string version, string environment)
        {
            try
            {
                // Unlike the other routes here, this one puts a '/' before the entity id, and
                // environment is sent under the key "environnement".
                var route = string.Format("/{0}{1}?version={2}&environnement={3}", _preferencesHelper.IdEntity, "/api/MajApp", version,environment);
                var result = await _dataConnectionHelper.SendClientAsync<MajAppDownDto>(route, "MajApp", DataSyncHttpMethod.Get).ConfigureAwait(true);

                // result?.ApiResult is null when the helper returns no result, and a null switch
                // value matches only the default branch.
                switch (result?.ApiResult)
                {
                    case ApiResult.UpgradeRequired:
                        return AppMajStateEnum.Mandatory;
                    case ApiResult.UpgradeOptionnal:
                        return AppMajStateEnum.Optional;
                    default:
                        return AppMajStateEnum.NoNew;
                }
            }
            catch(Exception ex)
            {
                _puxLogger.Error(null, ex, nameof(GetAppMajState));
                return AppMajStateEnum.NoNew;
            }
        }
        /// <summary>
        /// The credentials travel in a JSON body built from LoginUpDto and are sent with PostJson
        /// through LoginAsync rather than SendClientAsync. A serialization or transport exception
        /// becomes a DataResult holding ApiResult.Exception.
        /// </summary>
        public async Task<DataResult<LoginDownDto>> Login(string login, string password)
        {
            try
            {
                var dto = new LoginUpDto(login, password);
                var json = JsonConvert.SerializeObject(dto);

                return await _dataConnectionHelper.LoginAsync<LoginDownDto>("/api/Auth", DataSyncHttpMethod.PostJson, json);
            }
            catch (Exception ex)
            {
                _puxLogger.Error(null, ex, nameof(Login));
                return new DataResult<LoginDownDto>(ApiResult.Exception);
            }
        }

        /// <summary>
        /// Calls the reset endpoint without an auth token and returns true only when the response's
        /// ApiResult is Success. A null response or any exception gives false. A null Mail is sent
        /// as an empty identifier.
        /// </summary>
        public async Task<bool> ReinitializeLogin(LoginRecoveryBusinessModel parameter)
        {
            try
            {
                // The identifier is URL-encoded before being appended to the query string.
                var result = await _dataConnectionHelper.SendClientWithoutTokenAsync<dynamic>("/api/Auth/ResetPassword" + "?identifiant=" + Uri.EscapeDataString(parameter.Mail ?? string.Empty), "ReinitLogin", DataSyncHttpMethod.Get);

                if (result == null)
                    return false;

                // result is dynamic, so ApiResult is looked up at runtime; a response type without
                // that member throws, and the catch below returns false.
                return result.ApiResult == ApiResult.Success ;
            }
            catch (Exception ex)
            {
                _puxLogger.Error(null, ex, nameof(ReinitializeLogin));
                return false;
            }
        }

        /// <summary>
        /// Sends the same tokenless GET to /api/Auth/ResetPassword, with the same identifier and
        /// label as ReinitializeLogin, and applies the same success test; the two differ only in
        /// the name used when logging.
        /// </summary>
        public async Task<bool> ReintializePassword(LoginRecoveryBusinessModel parameter)
        {
            try
            {
                var result = await _dataConnectionHelper.SendClientWithoutTokenAsync<dynamic>("/api/Auth/ResetPassword" + "?identifiant=" + Uri.EscapeDataString(parameter.Mail ?? string.Empty), "ReinitLogin", DataSyncHttpMethod.Get);

                if (result == null)
                    return false;

                return result.ApiResult == ApiResult.Success;
            }
            catch (Exception ex)
            {
                _puxLogger.Error(null, ex, nameof(ReintializePassword));
                return false;
            }
        }

        /// <summary>
        /// Returns null on exception rather than a DataResult, so callers must check for null
        /// before reading the result.
        /// </summary>
        public async Task<DataResult<RoleIdentificationDownDto>> GetUserRoleAndPermissions()
        {
            try
            {
                string route = string.Format("{0}{1}", _preferencesHelper.IdEntity, "/api/Identification");
                var folderId = _preferencesHelper.SelectedFolderId;

                // The idSociete parameter is added only when some company id is known. The
                // selected folder id is used when non-zero; otherwise the first company id is. For
                // example, with no farm selected, UserCompanyIds "12-34" and folder 0, the route
                // ends with "?idSociete=12".
                if (_companyIds?.Any()== true) 
                {
                    route += string.Format("?idSociete={0}", folderId == 0 ? _companyIds.First() : folderId);
                }

                return await _dataConnectionHelper.SendClientAsync<RoleIdentificationDownDto>(route, "Autorisations", DataSyncHttpMethod.Get).ConfigureAwait(true);
            }
            catch (Exception ex)
            {
                _puxLogger.Error(null, ex, nameof(GetUserRoleAndPermissions));
                return null;
            }
        } 
        #endregion

        #region HomePage methods

        /// <summary>
        /// The route has no query string yet, so the company filter is added with isFirstParameter
        /// true and starts with '?'.
        /// </summary>
        public async Task<DataResult<ReferenceUpdatesDownDto>> GetReferencesUpdates()
        {
            try
            {
                string route = string.Format("{0}{1}", _preferencesHelper.IdEntity, "/api/datesMaj");
                route += AddCompanyIdsIfNeeded(true);  

                return await _dataConnectionHelper.SendClientAsync<ReferenceUpdatesDownDto>(route, "Référentiels", DataSyncHttpMethod.Get).ConfigureAwait(true);
            }
            catch (Exception ex)
            {
                _puxLogger.Error(null, ex, nameof(GetReferencesUpdates));
                return new DataResult<ReferenceUpdatesDownDto>(ApiResult.Exception);
            }
        }
        /// <summary>
        /// The reference type is sent as the value GetEnumMemberAttrValue gives for the enum
        /// member, not as its C# name. dateMaj limits the result to changes after lastUpdated, and
        /// recherche filters by text; each is added only when provided.
        /// </summary>
        public async Task<DataResult<ReferencesDownDto>> GetReferences(ReferenceType type, int page, DateTime? lastUpdated, string searchText = null)
        {
            try
            {
                string route = string.Format("{0}{1}?page={2}&typeReferentiel={3}", _preferencesHelper.IdEntity, "/api/Referentiel", page, typeof(ReferenceType).GetEnumMemberAttrValue(type));

                if (lastUpdated.HasValue)
                    route += "&dateMaj=" + string.Format("{0:yyyy-MM-dd HH:mm:ss}", lastUpdated.Value);

                if (!string.IsNullOrEmpty(searchText))
                    route += "&recherche=" + searchText;

                return await _dataConnectionHelper.SendClientAsync<ReferencesDownDto>(route, "Référentiels", DataSyncHttpMethod.Get).ConfigureAwait(true);
            }
            catch (Exception ex)
            {
                _puxLogger.Error(null, ex, nameof(GetReferences));
                return new DataResult<ReferencesDownDto>(ApiResult.Exception);
            }
        }

        /// <summary>
        /// Pages through product references, optionally limited to changes after lastUpdated. No
        /// company filter is added here.
        /// </summary>
        public async Task<DataResult<ReferencesProductDownDto>> GetProductReferences(int page, DateTime? lastUpdated)
        {
            try
            {
                string route = string.Format("{0}{1}?page={2}", _preferencesHelper.IdEntity, "/api/Produit/Reference", page);

                if (lastUpdated.HasValue)
                    route += "&dateMaj=" + string.Format("{0:yyyy-MM-dd HH:mm:ss}", lastUpdated.Value);

                return await _dataConnectionHelper.SendClientAsync<ReferencesProductDownDto>(route, "Référentiels", DataSyncHttpMethod.Get).ConfigureAwait(true);
            }
            catch (Exception ex)
            {
                _puxLogger.Error(null, ex, nameof(GetProductReferences));
                return new DataResult<ReferencesProductDownDto>(ApiResult.Exception);
            }
        }
        /// <summary>
        /// Same pattern as GetProductReferences but on the quotation reference endpoint. On
        /// exception it reports ApiError, not Exception.
        /// </summary>
        public async Task<DataResult<ReferencesQuotationDownDto>> GetReferencesQuotation(int page, DateTime? lastUpdated)
        {
            try
            {
                string route = string.Format("{0}{1}?page={2}", _preferencesHelper.IdEntity, "/api/Cotation/Reference", page);

                if (lastUpdated.HasValue)
                    route += "&dateMaj=" + string.Format("{0:yyyy-MM-dd HH:mm:ss}", lastUpdated.Value);

                return await _dataConnectionHelper.SendClientAsync<ReferencesQuotationDownDto>(route, "Référentiels", DataSyncHttpMethod.Get).ConfigureAwait(true);
            }
            catch (Exception ex)
            {
                _puxLogger.Error(null, ex, nameof(GetReferencesQuotation));
                return new DataResult<ReferencesQuotationDownDto>(ApiResult.ApiError);
            }
        }

        /// <summary>
        /// Each optional filter is added only when it has a value, in the order idSociete, limite,
        /// dateMaj. For example, page 2 with companyId 5 and no other filters gives
        /// "...?page=2&amp;idSociete=5".
        /// </summary>
        public async Task<DataResult<CompaniesDownDto>> GetCompanies(int page, DateTime? lastUpdated, int? limite = null, long? companyId = null)
        {
            try
            {
                string route = string.Format("{0}{1}?page={2}", _preferencesHelper.IdEntity, "/api/Societe", page);

                if (companyId != null)
                    route += "&idSociete=" + companyId.Value;
                if (limite != null)
                    route += "&limite=" + limite.Value;
                if (lastUpdated.HasValue)
                    route += "&dateMaj=" + string.Format("{0:yyyy-MM-dd HH:mm:ss}", lastUpdated.Value);

                return await _dataConnectionHelper.SendClientAsync<CompaniesDownDto>(route, "sociétés", DataSyncHttpMethod.Get).ConfigureAwait(true);
            }
            catch (Exception ex)
            {
                _puxLogger.Error(null, ex, nameof(GetCompanies));
                return new DataResult<CompaniesDownDto>(ApiResult.ApiError);
            }
        }

        /// <summary>
        /// page is fixed at 1, so the home page is fetched in a single request. dateMaj comes
        /// before the company filter, and the filter uses '&amp;' because '?page=1' already opened
        /// the query string.
        /// </summary>
        public async Task<DataResult<HomePageDownDto>> GetHomePage(DateTime? lastUpdated)
        {
            try
            {
                string route = string.Format("{0}{1}?page=1", _preferencesHelper.IdEntity, "/api/accueil");

                if (lastUpdated.HasValue)
                    route += "&dateMaj=" + string.Format("{0:yyyy-MM-dd HH:mm:ss}", lastUpdated.Value);

                route += AddCompanyIdsIfNeeded(false);

                return await _dataConnectionHelper.SendClientAsync<HomePageDownDto>(route, "Accueil", DataSyncHttpMethod.Get).ConfigureAwait(true);
            }
            catch (Exception ex)
            {
                _puxLogger.Error(null, ex, nameof(GetHomePage));
                return new DataResult<HomePageDownDto>(ApiResult.ApiError);
            }
        }
        #endregion

        #region File Management
        /// <summary>
        /// Asks the document endpoint to download a file under a local name built from the enum
        /// member's name and the id; document 42 of a type named X becomes "X42.pdf". Any
        /// non-success result is collapsed to ApiError, so the helper's specific failure code is
        /// not passed on.
        /// </summary>
        public async Task<DataResult<ImageFileDownDto>> DownloadFile(long idDoc, DocumentTypeEnum docType)
        {
            try
            {
                // The attempt count sent to the server is fixed at 1 for every download from this
                // method.
                var nbTentatives = 1;
                var fileName = string.Format("{0}{1}.pdf", docType.ToString(), idDoc);
                var route = string.Format("{0}{1}", _preferencesHelper.IdEntity, "/api/Documents");
                route += string.Format("?idDocument={0}&typeDocument={1}&nbTentatives={2}", idDoc, typeof(DocumentTypeEnum).GetEnumMemberAttrValue(docType), nbTentatives);

                var result = await _dataConnectionHelper.DownloadAsync<dynamic>(route, "Documents", fileName).ConfigureAwait(true);
                if (result == ApiResult.Success)
                {
                    // The returned path is AppDataDirectory joined with the same fileName that was
                    // given to DownloadAsync. The two must stay in step, or callers will receive a
                    // path to the wrong file.
                    var resultDto = new ImageFileDownDto(idDoc, System.IO.Path.Combine(FileSystem.AppDataDirectory, fileName));
                    return new DataResult<ImageFileDownDto>(result, resultDto);
                }
                else
                {
                    return new DataResult<ImageFileDownDto>(ApiResult.ApiError);
                }
            }
            catch (Exception ex)
            {
                _puxLogger.Error(null, ex, nameof(DownloadFile));
                return new DataResult<ImageFileDownDto>(ApiResult.ApiError);
            }
        }
        #endregion

        #region Market & Quotation
        /// <summary>
        /// A non-empty id becomes an extra path segment, so id "7" gives
        /// ".../api/Cotation/7?page=1"; a null or empty id asks for the whole list. The company
        /// filter is added before dateMaj.
        /// </summary>
        public async Task<DataResult<QuotationsDetailDownDto>> GetQuotations(DateTime? lastUpdated, int page, string id = null)
        {
            try
            {
                string route = string.Format("{0}{1}{2}?page={3}", _preferencesHelper.IdEntity, "/api/Cotation", string.IsNullOrEmpty(id) ? string.Empty : "/" + id, page);

                route += AddCompanyIdsIfNeeded(false);

                if(lastUpdated.HasValue)
                    route += "&dateMaj=" + string.Format("{0:yyyy-MM-dd HH:mm:ss}", lastUpdated.Value);

                return await _dataConnectionHelper.SendClientAsync<QuotationsDetailDownDto>(route, "cotations", DataSyncHttpMethod.Get).ConfigureAwait(true);
            }
            catch (Exception ex)
            {
                _puxLogger.Error(null, ex, nameof(GetQuotations));
                return new DataResult<QuotationsDetailDownDto>(ApiResult.ApiError);
            }
        }

        /// <summary>
        /// The card type is always the MarketInfo member, sent as its GetEnumMemberAttrValue value.
        /// The route is built from page and card type only; lastUpdated is not added to it.
        /// </summary>
        public async Task<DataResult<CardsDownDto>> GetMarketInfos(DateTime? lastUpdated, int page)
        {
            try
            {
                var route = string.Format("{0}{1}?page={2}&typeCarte={3}", _preferencesHelper.IdEntity, "/api/cartes", page, typeof(CardTypeEnum).GetEnumMemberAttrValue(CardTypeEnum.MarketInfo));

                return await _dataConnectionHelper.SendClientAsync<CardsDownDto>(route, "actualités & infos de marché", DataSyncHttpMethod.Get).ConfigureAwait(true);
            }
            catch (Exception ex)
            {
                _puxLogger.Error(null, ex, nameof(GetMarketInfos));
                return new DataResult<CardsDownDto>(ApiResult.Exception);
            }
        }

        /// <summary>
        /// Uses the same /api/Referentiel endpoint as GetReferences but with the AgriReferenceType
        /// enum. It also adds the company filter after the optional date and search parameters.
        /// </summary>
        public async Task<DataResult<ReferencesAgriDownDto>> GetAgriReferences(Commons.Enums.AgriReferenceType type, int page, DateTime? lastUpdated, string searchText = null)
        {
            try
            {
                string route = string.Format("{0}{1}?page={2}&typeReferentiel={3}", _preferencesHelper.IdEntity, "/api/Referentiel", page, typeof(Commons.Enums.AgriReferenceType).GetEnumMemberAttrValue(type));

                if (lastUpdated.HasValue)
                    route += "&dateMaj=" + string.Format("{0:yyyy-MM-dd HH:mm:ss}", lastUpdated.Value);

                if (!string.IsNullOrEmpty(searchText))
                    route += "&recherche=" + searchText;

                // The default isFirstParameter of false gives an '&' prefix, which is correct
                // because the route already has '?page='.
                route += AddCompanyIdsIfNeeded();

                return await _dataConnectionHelper.SendClientAsync<ReferencesAgriDownDto>(route, "Référentiels", DataSyncHttpMethod.Get).ConfigureAwait(true);
            }
            catch (Exception ex)
            {
                _puxLogger.Error(null, ex, nameof(GetAgriReferences));
                return new DataResult<ReferencesAgriDownDto>(ApiResult.Exception);
            }
        }

        /// <summary>
        /// The harvest year always comes from the stored preference rather than from a parameter,
        /// so changing that preference changes which parcels are returned.
        /// </summary>
        public async Task<DataResult<ReferencesAgriParcelleDownDto>> GetAgriParcelleReferences(int page, string searchText, DateTime? lastUpdated)
        {
            try
            {
                string route = string.Format("{0}{1}?page={2}&recolte={3}", _preferencesHelper.IdEntity, "/api/Parcelle/Reference", page, _preferencesHelper.CeretraceHarvestYear);

                if (!string.IsNullOrEmpty(searchText))
                    route += "&recherche=" + searchText;

                if (lastUpdated.HasValue)
                    route += "&dateMaj=" + string.Format("{0:yyyy-MM-dd HH:mm:ss}", lastUpdated.Value);

                route += AddCompanyIdsIfNeeded();

                return await _dataConnectionHelper.SendClientAsync<ReferencesAgriParcelleDownDto>(route, "Référentiels", DataSyncHttpMethod.Get).ConfigureAwait(true);
            }
            catch (Exception ex)
            {
                _puxLogger.Error(null, ex, nameof(GetAgriParcelleReferences));
                return new DataResult<ReferencesAgriParcelleDownDto>(ApiResult.Exception);
            }
        }

        /// <summary>
        /// The culture and sub-sector filters are optional and added only when they have a value;
        /// the company filter always comes last.
        /// </summary>
        public async Task<DataResult<ReferencesDownDto>> GetVarietes(int page, string searchText, long? idCulture, long? idSousFiliere)
        {
            try
            {
                string route = string.Format("{0}{1}?page={2}", _preferencesHelper.IdEntity, "/api/Variete", page);

                if (!string.IsNullOrEmpty(searchText))
                    route += "&recherche=" + searchText;

                if (idCulture.HasValue)
                    route += string.Format("&idCulture={0}", idCulture.Value);

                if (idSousFiliere.HasValue)
                    route += string.Format("&idSousFiliere={0}", idSousFiliere.Value);


                route += AddCompanyIdsIfNeeded();

                return await _dataConnectionHelper.SendClientAsync<ReferencesDownDto>(route, "Variétés", DataSyncHttpMethod.Get).ConfigureAwait(true);
            }
            catch (Exception ex)
            {
                _puxLogger.Error(null, ex, nameof(GetVarietes));
                return new DataResult<ReferencesDownDto>(ApiResult.Exception);
            }
        }
        #endregion

        #region MyDatas

        /// <summary>
        /// Fetches only page 1 with the company filter. The route is built without lastUpdated.
        /// </summary>
        public async Task<DataResult<MyDatasDownDto>> GetMyData(DateTime? lastUpdated)
        {
            try
            {
                string route = string.Format("{0}{1}?page=1", _preferencesHelper.IdEntity, "/api/mesDonnees");
                route += AddCompanyIdsIfNeeded(false);

                return await _dataConnectionHelper.SendClientAsync<MyDatasDownDto>(route, "Mes données", DataSyncHttpMethod.Get).ConfigureAwait(true);
            }
            catch (Exception ex)
            {
                _puxLogger.Error(null, ex, nameof(GetMyData));
                return new DataResult<MyDatasDownDto>(ApiResult.ApiError);
            }
        }
        #endregion

        #region Offers

        /// <summary>
        /// The company filter is added right after the page, before limite, recolte and dateMaj.
        /// For example, page 1, limit 10 and year 2 give
        /// "?page=1&amp;societes=...&amp;limite=10&amp;recolte=2" when company ids exist.
        /// </summary>
        public async Task<DataResult<OffersDownDto>> GetOffers(DateTime? lastUpdated, int page, int? harvestYear = null, int? limite = null)
        {

            try
            {
                string route = string.Format("{0}{1}?page={2}", _preferencesHelper.IdEntity, "/api/Offres", page);
                route += AddCompanyIdsIfNeeded(false);

                if (limite.HasValue)
                    route += string.Format("&limite={0}", limite.Value);

                if (harvestYear.HasValue)
                    route += string.Format("&recolte={0}", harvestYear.Value);

                if (lastUpdated.HasValue)
                    route += "&dateMaj=" + string.Format("{0:yyyy-MM-dd HH:mm:ss}", lastUpdated.Value);

                return await _dataConnectionHelper.SendClientAsync<OffersDownDto>(route, "offres", DataSyncHttpMethod.Get).ConfigureAwait(true);
            }
            catch (Exception ex)
            {
                _puxLogger.Error(null, ex, nameof(GetOffers));
                return new DataResult<OffersDownDto>(ApiResult.ApiError);
            }
        }

        /// <summary>
        /// The offer id is a path segment and the type, company and action ids are query
        /// parameters, so offer 9, type 1, action 3, company 5 give
        /// ".../api/Offres/9?idType=1&amp;idSociete=5&amp;idAction=3". This call takes the company
        /// explicitly and does not use _companyIds.
        /// </summary>
        public async Task<DataResult<OfferDetailsDownDto>> GetOfferDetails(long offerId, long typeId, long actionId, long companyId)
        {
            try
            {
                string route = string.Format("{0}{1}/{2}?idType={3}", _preferencesHelper.IdEntity, "/api/Offres", offerId, typeId);
                route += string.Format("&idSociete={0}", companyId);
                route += string.Format("&idAction={0}", actionId);

                return await _dataConnectionHelper.SendClientAsync<OfferDetailsDownDto>(route, "offres", DataSyncHttpMethod.Get).ConfigureAwait(true);
            }
            catch (Exception ex)
            {
                _puxLogger.Error(null, ex, nameof(GetOfferDetails));
                return new DataResult<OfferDetailsDownDto>(ApiResult.ApiError);
            }
        }

        /// <summary>
        /// Sends the offer without checkbox answers and expects an OfferValidationDownDto back,
        /// which carries the server's validation response for the offer.
        /// </summary>
        public async Task<DataResult<OfferValidationDownDto>> SendOfferPostValidation(OfferDetailsWrapper offer, long? companyId, long actionId, long? objectifId = null)
        {
            try
            {
                string route = string.Format("{0}{1}", _preferencesHelper.IdEntity, "/api/Offres");
                var dto = new OfferUpDto(offer, companyId, actionId, objectifId);

                return await _dataConnectionHelper.SendClientAsync<OfferValidationDownDto>(route, "offres", DataSyncHttpMethod.Put, JsonConvert.SerializeObject(dto)).ConfigureAwait(true);
            }
            catch (Exception ex)
            {
                _puxLogger.Error(null, ex, nameof(SendOfferPostValidation));
                return new DataResult<OfferValidationDownDto>(ApiResult.ApiError);
            }
        }

        /// <summary>
        /// Uses the same PUT route as SendOfferPostValidation but includes the checkbox answers,
        /// and calls the non-generic SendClientAsync, which yields a DataResult&lt;string&gt;.
        /// </summary>
        public async Task<DataResult<string>> SendOfferConfirmation(OfferDetailsWrapper offer, long? companyId, long actionId,
            System.Collections.Generic.IEnumerable<OfferValidationCheckboxWrapper> checkbox,  long? objectifId = null)
        {
            try
            {
                string route = string.Format("{0}{1}", _preferencesHelper.IdEntity, "/api/Offres");
                var dto = new OfferUpDto(offer, companyId, actionId, objectifId, checkbox);

                return await _dataConnectionHelper.SendClientAsync(route, "offres", DataSyncHttpMethod.Put, JsonConvert.SerializeObject(dto)).ConfigureAwait(true);
            }
            catch (Exception ex)
            {
                _puxLogger.Error(null, ex, nameof(SendOfferConfirmation));
                return new DataResult<string>(ApiResult.ApiError);
            }
        }

        /// <summary>
        /// Builds the same route and JSON body as SendOfferConfirmation but returns them as a
        /// DataTransferStackItemEntity instead of sending them, with the optional success and
        /// failure notification texts. Returns null if building or serializing fails.
        /// </summary>
        public DataTransferStackItemEntity GetOfferStackEntity(OfferDetailsWrapper offer, long? companyId, long actionId,
            System.Collections.Generic.IEnumerable<OfferValidationCheckboxWrapper> checkbox,
            string notificationSuccess = null, string notificationFail = null, long? objectifId = null)
        {
            try
            {
                string route = string.Format("{0}{1}", _preferencesHelper.IdEntity, "/api/Offres");
                var dto = new OfferUpDto(offer, companyId, actionId, objectifId, checkbox);

                return new DataTransferStackItemEntity(DataSyncHttpMethod.Put, route, JsonConvert.SerializeObject(dto), "appels différées", notificationSuccess,
                    notificationFail);
            }
            catch (Exception e)
            {
                _puxLogger.Error(null, e, nameof(GetOfferStackEntity));
                return null;
            }
        }
        #endregion;

        #region Contracts

        /// <summary>
        /// The company filter is added after limite and recolte but before dateMaj; the year is
        /// formatted from the nullable value directly, which prints the same digits as its Value.
        /// </summary>
        public async Task<DataResult<ContractsDownDto>> GetContracts(int? harvestYear, DateTime? lastUpdated, int page, int? limite = null)
        {
            try
            {

                string route = string.Format("{0}{1}?page={2}", _preferencesHelper.IdEntity, "/api/Contrat", page);

                if (limite.HasValue)
                    route += string.Format("&limite={0}", limite.Value);
                if (harvestYear.HasValue)
                    route += string.Format("&recolte={0}", harvestYear);

                route += AddCompanyIdsIfNeeded(false);

                if(lastUpdated.HasValue)
                    route += "&dateMaj=" + string.Format("{0:yyyy-MM-dd HH:mm:ss}", lastUpdated.Value);

                return await _dataConnectionHelper.SendClientAsync<ContractsDownDto>(route, "contrats", DataSyncHttpMethod.Get).ConfigureAwait(true);
            }
            catch (Exception ex)
            {
                _puxLogger.Error(null, ex, nameof(GetContracts));
                return new DataResult<ContractsDownDto>(ApiResult.ApiError);
            }
        }
        #endregion

        #region Deliveries
        /// <summary>
        /// recolte is always sent; when harvestYear is null the current year from the device's
        /// local clock is used.
        /// </summary>
        public async Task<DataResult<DeliveriesDownDto>> GetAgriDeliveries(int page, DateTime? lastUpdate, int? harvestYear = null, int? limite = null)
        {
            try
            {
                string route = string.Format("{0}{1}?page={2}&recolte={3}", _preferencesHelper.IdEntity, "/api/Livraison", page, harvestYear ?? DateTime.Now.Year);

                route += AddCompanyIdsIfNeeded(false);

                if (limite.HasValue)
                    route += string.Format("&limite={0}", limite.Value);

                if (lastUpdate.HasValue)
                    route += "&dateMaj=" + string.Format("{0:yyyy-MM-dd HH:mm:ss}", lastUpdate.Value);

                return await _dataConnectionHelper.SendClientAsync<DeliveriesDownDto>(route, "Livraisons Agri", DataSyncHttpMethod.Get);
            }
            catch (Exception ex)
            {
                _puxLogger.Error(null, ex, nameof(GetAgriDeliveries));
                return new DataResult<DeliveriesDownDto>(ApiResult.ApiError);
            }
        }

        /// <summary>
        /// Always requests page 1 for the given harvest year with the company filter. The route is
        /// built without lastUpdate.
        /// </summary>
        public async Task<DataResult<DeliveriesSummaryDownDto>> GetDeliveriesSummary(DateTime? lastUpdate, int harvestYear)
        {
            try
            {
                string route = string.Format("{0}{1}?page=1&recolte={2}", _preferencesHelper.IdEntity, "/api/synthese",  harvestYear);

                route += AddCompanyIdsIfNeeded(false);

                return await _dataConnectionHelper.SendClientAsync<DeliveriesSummaryDownDto>(route, "Livraisons synthèse", DataSyncHttpMethod.Get);
            }
            catch (Exception ex)
            {
                _puxLogger.Error(null, ex, nameof(GetDeliveriesSummary));
                return new DataResult<DeliveriesSummaryDownDto>(ApiResult.ApiError);
            }
        }
        #endregion

        #region Ceretrace

        /// <summary>
        /// The harvest year opens the query string, so the company filter that follows uses the
        /// default '&amp;' prefix.
        /// </summary>
        public async Task<DataResult<CeretraceDownDto>> GetBL(int harvestYear)
        {
            try
            {
                var route = string.Format("{0}{1}?recolte={2}", _preferencesHelper.IdEntity, "/api/Ceretrace", harvestYear);
                route += AddCompanyIdsIfNeeded(false);

                return await _dataConnectionHelper.SendClientAsync<CeretraceDownDto>(route, "Cérétrace", DataSyncHttpMethod.Get).ConfigureAwait(true);
            }
            catch (Exception ex)
            {
                _puxLogger.Error(null, ex, nameof(GetBL));
                return new DataResult<CeretraceDownDto>(ApiResult.ApiError);
            }
        }

        /// <summary>
        /// Sends one step of the form as JSON with PUT. stepNumber and isConfirmation are passed to
        /// CeretraceUpDto, which decides the body layout.
        /// </summary>
        public async Task<DataResult<CeretraceDownDto>> SendBL(int stepNumber, CeretraceWrapper ceretrace, bool isConfirmation)
        {
            try
            {
                var route = string.Format("{0}{1}", _preferencesHelper.IdEntity, "/api/Ceretrace");

                var dto = new CeretraceUpDto(stepNumber, ceretrace, isConfirmation);

                return await _dataConnectionHelper.SendClientAsync<CeretraceDownDto>(route, "Cérétrace", DataSyncHttpMethod.Put, JsonConvert.SerializeObject(dto)).ConfigureAwait(true);
            }
            catch (Exception ex)
            {
                _puxLogger.Error(null, ex, nameof(SendBL));
                return new DataResult<CeretraceDownDto>(ApiResult.ApiError);
            }
        }

        /// <summary>
        /// Builds a deferred PUT for the Cerétrace form rather than sending it. The DTO is built
        /// with true as its confirmation argument. Returns null on any exception, including one
        /// raised while scanning the elements.
        /// </summary>
        public DataTransferStackItemEntity GetCeretraceStackEntity(int stepNumber, CeretraceWrapper ceretrace, bool isConfirmation)
        {
            try
            {
                string route = string.Format("{0}{1}", _preferencesHelper.IdEntity, "/api/Ceretrace");
                var dto = new CeretraceUpDto(stepNumber, ceretrace, true);

                // True when any element shown with a ParcelleView has an item without an Id. A
                // null Items list counts as false because the == true test drops the null. The
                // flag is passed into the stack item.
                var containsNotSynchronisedParcelles = ceretrace.Elements.Any(x => x.CustomView is ParcelleView && x.Items?.Any(item => !item.Id.HasValue) == true);

                // Both notification texts are set to empty strings rather than left null.
                var notificationSuccess = string.Empty;
                var notificationFail = string.Empty;

                return new DataTransferStackItemEntity(DataSyncHttpMethod.Put, route, JsonConvert.SerializeObject(dto), "cérétrace différés", notificationSuccess,
                    notificationFail, containsNotSynchronisedParcelles);
            }
            catch (Exception e)
            {
                _puxLogger.Error(null, e, nameof(GetCeretraceStackEntity));
                return null;
            }
        }

        /// <summary>
        /// The route has no query string, so the company filter is added with a leading '?'; with
        /// no company ids the bare route is requested.
        /// </summary>
        public async Task<DataResult<CeretraceUserDownDto>> GetCeretraceUserForm()
        {
            try
            {
                var route = string.Format("{0}{1}", _preferencesHelper.IdEntity, "/api/Ceretrace/User");

                route += AddCompanyIdsIfNeeded(true);

                return await _dataConnectionHelper.SendClientAsync<CeretraceUserDownDto>(route, "cérétrace", DataSyncHttpMethod.Get).ConfigureAwait(true);
            }
            catch (Exception ex)
            {
                _puxLogger.Error(null, ex, nameof(GetCeretraceUserForm));
                return new DataResult<CeretraceUserDownDto>(ApiResult.ApiError);
            }
        }

        /// <summary>
        /// The company filter goes in the query string and the form answers go in the JSON body of
        /// a PUT; the result is the raw string form from the non-generic SendClientAsync.
        /// </summary>
        public async Task<DataResult<string>> SendCeretraceUserForm(System.Collections.Generic.IEnumerable<FormViewWrapper> elements)
        {

            try
            {
                var route = string.Format("{0}{1}", _preferencesHelper.IdEntity, "/api/Ceretrace/User");

                route += AddCompanyIdsIfNeeded(true);

                var dto = new CeretraceUserUpDto(elements);

                return await _dataConnectionHelper.SendClientAsync(route, "cérétrace", DataSyncHttpMethod.Put, JsonConvert.SerializeObject(dto)).ConfigureAwait(true);
            }
            catch (Exception ex)
            {
                _puxLogger.Error(null, ex, nameof(SendCeretraceUserForm));
                return new DataResult<string>(ApiResult.ApiError);
            }
        }

        /// <summary>
        /// Builds the same route and body as SendCeretraceUserForm as a deferred stack item. The
        /// notification texts are passed through as given, and null is returned on failure.
        /// </summary>
        public DataTransferStackItemEntity GetCeretraceUserStackEntity(System.Collections.Generic.IEnumerable<FormViewWrapper> elements, string notificationSuccess = null, string notificationFail = null)
        {
            try
            {
                var route = string.Format("{0}{1}", _preferencesHelper.IdEntity, "/api/Ceretrace/User");

                route += AddCompanyIdsIfNeeded(true);

                var dto = new CeretraceUserUpDto(elements);
                return new DataTransferStackItemEntity(DataSyncHttpMethod.Put, route, JsonConvert.SerializeObject(dto), "appels différées", notificationSuccess, notificationFail);
            }
            catch (Exception e)
            {
                _puxLogger.Error(null, e, nameof(GetCeretraceUserStackEntity));
                return null;
            }
        }
        #endregion

        #region TC

        /// <summary>
        /// Lists deliveries from the TC endpoint with optional limit and date. No company filter or
        /// harvest year is added.
        /// </summary>
        public async Task<DataResult<DeliveriesDownDto>> GetTcDeliveries(int page, DateTime? lastUpdate, int? limite)
        {
            try
            {
                string route = string.Format("{0}{1}?page={2}", _preferencesHelper.IdEntity, "/api/Livraison/TC", page);

                if (limite.HasValue)
                    route += string.Format("&limite={0}", limite.Value);

                if (lastUpdate.HasValue)
                    route += "&dateMaj=" + string.Format("{0:yyyy-MM-dd HH:mm:ss}", lastUpdate.Value);

                return await _dataConnectionHelper.SendClientAsync<DeliveriesDownDto>(route, "Livraisons TC", DataSyncHttpMethod.Get);
            }
            catch (Exception ex)
            {
                _puxLogger.Error(null, ex, nameof(GetTcDeliveries));
                return new DataResult<DeliveriesDownDto>(ApiResult.ApiError);
            }
        }

        /// <summary>
        /// The harvest year is required and always sent; the company filter is added before the
        /// optional limit and date.
        /// </summary>
        public async Task<DataResult<OperationsDownDto>> GetOperationTerme(int page, int harvestYear, DateTime? lastUpdate, int? limite = null)
        {
            try
            {
                string route = string.Format("{0}{1}?page={2}&recolte={3}", _preferencesHelper.IdEntity, "/api/OperationTerme", page, harvestYear);

                route += AddCompanyIdsIfNeeded(false);

                if (limite.HasValue)
                    route += string.Format("&limite={0}", limite.Value);

                if (lastUpdate.HasValue)
                    route += "&dateMaj=" + string.Format("{0:yyyy-MM-dd HH:mm:ss}", lastUpdate.Value);


                return await _dataConnectionHelper.SendClientAsync<OperationsDownDto>(route, "opérations à terme", DataSyncHttpMethod.Get).ConfigureAwait(true);
            }
            catch (Exception ex)
            {
                _puxLogger.Error(null, ex, nameof(GetOperationTerme));
                return new DataResult<OperationsDownDto>(ApiResult.ApiError);
            }
        }

        /// <summary>
        /// Fetches one page of the price sheet with no other filters.
        /// </summary>
        public async Task<DataResult<PricesDownDto>> GetPrices(int page)
        {
            try
            {
                string route = string.Format("{0}{1}?page={2}", _preferencesHelper.IdEntity, "/api/TCOnly/FeuillePrix", page);

                return await _dataConnectionHelper.SendClientAsync<PricesDownDto>(route, "feuille prix", DataSyncHttpMethod.Get).ConfigureAwait(true);
            }
            catch (Exception ex)
            {
                _puxLogger.Error(null, ex, nameof(GetPrices));
                return new DataResult<PricesDownDto>(ApiResult.ApiError);
            }
        }

        /// <summary>
        /// A single unpaged request with no query parameters.
        /// </summary>
        public async Task<DataResult<MargeDownDto>> GetMarges()
        {
            try
            {
                string route = string.Format("{0}{1}", _preferencesHelper.IdEntity, "/api/TCOnly/Marges");

                return await _dataConnectionHelper.SendClientAsync<MargeDownDto>(route, "marges", DataSyncHttpMethod.Get).ConfigureAwait(true);
            }
            catch (Exception ex)
            {
                _puxLogger.Error(null, ex, nameof(GetMarges));
                return new DataResult<MargeDownDto>(ApiResult.ApiError);
            }
        }

        /// <summary>
        /// Unlike GetContracts, it sends no harvest year and no company filter, only page, limite
        /// and dateMaj.
        /// </summary>
        public async Task<DataResult<ContractsDownDto>> GetContractsTC(DateTime? lastUpdated, int page, int? limite = null)
        {
            try
            {
                string route = string.Format("{0}{1}?page={2}", _preferencesHelper.IdEntity, "/api/Contrat/TC", page);

                if (limite.HasValue)
                    route += string.Format("&limite={0}", limite.Value);

                if (lastUpdated.HasValue)
                    route += "&dateMaj=" + string.Format("{0:yyyy-MM-dd HH:mm:ss}", lastUpdated.Value);

                return await _dataConnectionHelper.SendClientAsync<ContractsDownDto>(route, "contrats", DataSyncHttpMethod.Get).ConfigureAwait(true);
            }
            catch (Exception ex)
            {
                _puxLogger.Error(null, ex, nameof(GetContractsTC));
                return new DataResult<ContractsDownDto>(ApiResult.ApiError);
            }
        }
        #endregion

        #region helpers

        /// <summary>
        /// Turns _companyIds into repeated societes parameters. For [12, 34] it returns
        /// "&amp;societes=12&amp;societes=34", or the same text with '?' in front when
        /// isFirstParameter is true. Null or empty ids give an empty string, so the route is left
        /// unchanged.
        /// </summary>
        private string AddCompanyIdsIfNeeded(bool isFirstParameter = false)
        {
            var route = string.Empty;
            if (_companyIds?.Any() == true) 
            {
                route = "societes=";
                // string.Join puts the separator only between ids, so a single id gives just
                // "societes=12" with no trailing '&'.
                route += string.Join("&societes=", _companyIds);

                if (isFirstParameter)
                    route = route.Insert(0, "?");
                else
                    route = route.Insert(0, "&");
            }
            // The prefix is added last so the same join code serves both the opening '?' case and
            // the appended '&' case.
            return route;
        }
        #endregion;
    }
}
