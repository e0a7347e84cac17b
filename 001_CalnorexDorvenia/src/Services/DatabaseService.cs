/*
 * Keeps the signed-in user's local session state. It saves a login response as a user row and
 * writes the session values (user id, entity id, tokens, harvest years) to preferences. It reads
 * that user back with permissions filtered by role, switches the role, fills in missing permission
 * rows, and reports whether the stored session can still be refreshed. Every lookup is keyed on
 * `_preferencesHelper.UserId`, so `SetUser` must succeed before the readers return anything; while
 * that id is 0 they return null. Each public method catches its own exceptions, logs them, and
 * returns false or null instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Calnorex.Dorvenia.Commons;
using Calnorex.Dorvenia.Commons.Enums;
using Calnorex.Dorvenia.Helpers;
using Calnorex.Dorvenia.Helpers.Interfaces;
using Calnorex.Dorvenia.Model.DTOs.Down;
using Calnorex.Dorvenia.Model.Entities;
using Calnorex.Dorvenia.Repositories.Interfaces;
using Calnorex.Dorvenia.Services.Interfaces;
using PageUpX.Core.Log;
using PageUpX.DataAccess;
using Xamarin.Forms;

namespace Calnorex.Dorvenia.Services
{
    public partial class DatabaseService : IDatabaseService
    {
        /// <summary>
        /// Session values shared by every method: `UserId` keys each repository query, and
        /// `IsUserTC` and `UserCompanyIds` decide which permission rows apply.
        /// </summary>
        private readonly IPreferencesHelper _preferencesHelper;
        private readonly IPuxLogger _puxLogger;
        private readonly ICompanyRepository _companyRepository;
        private readonly ISiteRepository _siteRepository;
        private readonly IContactRepository _contactRepository;
        private readonly IUserRepository _userRepository;
        private readonly IPermissionRepository _permissionRepository;
        private readonly ICardRepository _cardRepository;
        private readonly IHomeCardRepository _homeCardRepository;
        private readonly ICardItemRepository _cardItemRepository;
        private readonly IMyDatasRepository _myDatasRepository;
        private readonly IReferencesRepository _referencesRepository;
        private readonly IReferenceRepository _referenceRepository;
        private readonly IReferencesQuotationRepository _referencesQuotationRepository;
        private readonly IReferenceQuotationRepository _referenceQuotationRepository;
        private readonly IHomePageRepository _homePageRepository;
        private readonly IQuotationRepository _quotationRepository;
        private readonly IImageRepository _imageRepository;
        private readonly IFileRepository _fileRepository;
        private readonly ITcDeliveryRepository _tcDeliveryRepository;
        private readonly IAgriDeliveryRepository _agriDeliveryRepository;
        private readonly IQuotationsDetailRepository _quotationsDetailRepository;
        private readonly IQuotationDetailRepository _quotationDetailRepository;
        private readonly IQuotationDetailHistoryRepository _quotationDetailHistoryRepository;
        private readonly IOffersRepository _offersRepository;
        private readonly ICultureOfferRepository _cultureOfferRepository;
        private readonly ICultureOfferGroupRepository _cultureOfferGroupRepository;
        private readonly ICultureOfferItemRepository _cultureOfferItemRepository;
        private readonly ISummaryCardRepository _summaryCardRepository;
        private readonly IMargeRepository _margeRepository;
        private readonly IPricesRepository _pricesRepository;
        private readonly IOfferDetailsRepository _offerDetailsRepository;
        private readonly IOfferPriceRepository _offerPriceRepository;
        private readonly IFormElementRepository _formElementRepository;
        private readonly IFormElementItemRepository _formElementItemRepository;
        private readonly IContractRepository _contractRepository;
        private readonly IContractDetailRepository _contractDetailRepository;
        private readonly IContractPriceObjectRepository _contractPriceObjectRepository;
        private readonly IOfferObjectifRepository _offerObjectifRepository;
        private readonly IOperationsRepository _operationsRepository;
        private readonly IOperationRepository _operationRepository;
        private readonly IOperationDetailRepository _operationDetailRepository;
        private readonly IOperationPriceRepository _operationPriceRepository;
        private readonly IQuotationsRepository _quotationsRepository;
        private readonly IContractsRepository _contractsRepository;
        private readonly IReferenceAgriRepository _referenceAgriRepository;
        private readonly IReferenceProductRepository _referenceProductRepository;
        private readonly IReferenceAgriParcelleRepository _referenceAgriParcelleRepository;
        private readonly ICeretraceRepository _ceretraceRepository;
        private readonly ICeretraceFormElementRepository _ceretraceFormElementRepository;
        private readonly ICeretraceFormElementItemRepository _ceretraceFormElementItemRepository;
        private readonly ICeretraceFormChildAssociationRepository _ceretraceFormChildAssociationRepository;
        private readonly INotificationRepository _notificationRepository;
        private readonly ICardHomeGenericRepository _cardHomeGenericRepository;

        /// <summary>
        /// Only stores the injected dependencies. Nothing is validated, so a null dependency only
        /// fails when a method that uses it runs, and that method then logs the error and returns
        /// false or null.
        /// </summary>
        public DatabaseService(
            IPuxLogger puxLogger,
            ICompanyRepository companyRepository,
            ISiteRepository siteRepository,
            IContactRepository contactRepository,
            IUserRepository userRepository,
            IPermissionRepository permissionRepository,
            ICardRepository cardRepository,
            IHomeCardRepository homeCardRepository,
            ICardItemRepository cardItemRepository,
            IMyDatasRepository myDatasRepository,
            IHomePageRepository homePageRepository,
            IQuotationRepository quotationRepository,
            IReferencesRepository referencesRepository,
            IReferenceRepository referenceRepository,
            IReferencesQuotationRepository referencesQuotationRepository,
            IReferenceQuotationRepository referenceQuotationRepository,
            IFileRepository fileRepository,
            IImageRepository imageRepository,
            ITcDeliveryRepository tcDeliveryRepository,
            IAgriDeliveryRepository agriDeliveryRepository,
            ISummaryCardRepository summaryCardRepository,
            IQuotationsDetailRepository quotationsDetailRepository,
            IQuotationDetailRepository quotationDetailRepository,
            IQuotationDetailHistoryRepository quotationDetailHistoryRepository,
            IOffersRepository offersRepository,
            ICultureOfferRepository cultureOfferRepository,
            ICultureOfferGroupRepository cultureOfferGroupRepository,
            ICultureOfferItemRepository cultureOfferItemRepository,
            IMargeRepository margeRepository,
            IPricesRepository pricesRepository,
            IOfferDetailsRepository offerDetailsRepository,
            IOfferPriceRepository offerPriceRepository,
            IFormElementRepository formElementRepository,
            IFormElementItemRepository formElementItemRepository,
            IContractRepository contractRepository,
            IContractDetailRepository contractDetailRepository,
            IContractPriceObjectRepository contractPriceObjectRepository,
            IOfferObjectifRepository offerObjectifRepository,
            IOperationsRepository operationsRepository,
            IOperationRepository operationRepository,
            IOperationDetailRepository operationDetailRepository,
            IOperationPriceRepository operationPriceRepository,
            IQuotationsRepository quotationsRepository,
            IContractsRepository contractsRepository,
            IReferenceAgriRepository referenceAgriRepository,
            IReferenceProductRepository referenceProductRepository,
            IReferenceAgriParcelleRepository referenceAgriParcelleRepository,
            ICeretraceRepository ceretraceRepository,
            ICeretraceFormElementRepository ceretraceFormElementRepository,
            ICeretraceFormElementItemRepository ceretraceFormElementItemRepository,
            ICeretraceFormChildAssociationRepository ceretraceFormChildAssociationRepository,
            INotificationRepository notificationRepository,
            ICardHomeGenericRepository cardHomeGenericRepository,
            IPreferencesHelper preferencesHelper)
        {
            _puxLogger = puxLogger;
            _preferencesHelper = preferencesHelper;
            _companyRepository = companyRepository;
            _siteRepository = siteRepository;
            _contactRepository = contactRepository;
            _userRepository = userRepository;
            _permissionRepository = permissionRepository;
            _cardRepository = cardRepository;
            _homeCardRepository = homeCardRepository;
            _cardItemRepository = cardItemRepository;
            _myDatasRepository = myDatasRepository;
            _referencesRepository = referencesRepository;
            _referenceRepository = referenceRepository;
            _referencesQuotationRepository = referencesQuotationRepository;
            _referenceQuotationRepository = referenceQuotationRepository;
            _homePageRepository = homePageRepository;
            _quotationRepository = quotationRepository;
            _tcDeliveryRepository = tcDeliveryRepository;
            _agriDeliveryRepository = agriDeliveryRepository;
            _summaryCardRepository = summaryCardRepository;
            _imageRepository = imageRepository;
            _fileRepository = fileRepository;
            _quotationsDetailRepository = quotationsDetailRepository;
            _quotationDetailRepository = quotationDetailRepository;
            _quotationDetailHistoryRepository = quotationDetailHistoryRepository;
            _quotationsRepository = quotationsRepository;
            _offersRepository = offersRepository;
            _cultureOfferRepository = cultureOfferRepository;
            _cultureOfferGroupRepository = cultureOfferGroupRepository;
            _cultureOfferItemRepository = cultureOfferItemRepository;
            _margeRepository = margeRepository;
            _pricesRepository = pricesRepository;
            _offerDetailsRepository = offerDetailsRepository;
            _offerPriceRepository = offerPriceRepository;
            _formElementRepository = formElementRepository;
            _formElementItemRepository = formElementItemRepository;
            _contractRepository = contractRepository;
            _contractDetailRepository = contractDetailRepository;
            _contractPriceObjectRepository = contractPriceObjectRepository;
            _contractsRepository = contractsRepository;
            _offerObjectifRepository = offerObjectifRepository;
            _operationsRepository = operationsRepository;
            _operationRepository = operationRepository;
            _operationDetailRepository = operationDetailRepository;
            _operationPriceRepository = operationPriceRepository;
            _referenceAgriRepository = referenceAgriRepository;
            _referenceProductRepository = referenceProductRepository;
            _referenceAgriParcelleRepository = referenceAgriParcelleRepository;
            _ceretraceRepository = ceretraceRepository;
            _ceretraceFormElementRepository = ceretraceFormElementRepository;
            _ceretraceFormElementItemRepository = ceretraceFormElementItemRepository;
            _ceretraceFormChildAssociationRepository = ceretraceFormChildAssociationRepository;
            _notificationRepository = notificationRepository;
            _cardHomeGenericRepository = cardHomeGenericRepository;
        }

        /// <summary>
        /// Set user infos after login
        /// </summary>
        /// <param name="dto"></param>
        /// <param name="encryptedPassword"></param>
        /// <returns></returns>
        public async Task<bool> SetUser(LoginDownDto dto, string encryptedPassword)
        {
            // Any failure here, including one inside `CleanAll` or the repository calls, is logged
            // and turned into a false result.
            try
            {
                // erase user data if needed (when the data are not from a refresh token)
                if (dto.DataClean)
                    await CleanAll();

                // Removes any stored row with the same id so the insert below replaces it. When no
                // row exists yet for this id, `Sync` is set to true instead.
                var entities = await _userRepository.GetItemsAsync(x => x.Id == dto.Id);
                if (entities?.Any() == true) await _userRepository.DeleteItemsAsync(entities);
                else _preferencesHelper.Sync = true;

                // The preferences are written before the user row is inserted, so they keep the
                // new values even when the insert later returns false or throws.
                _preferencesHelper.UserId = dto.Id;
                _preferencesHelper.IdEntity = dto.EntityId;
                _preferencesHelper.SetToken(dto.Token, dto.TokenExpirationDate, dto.RefreshToken, dto.RefreshTokenExpirationDate);
                _preferencesHelper.SelectedDefaultHarvestYear = dto.DefaultHarvestYear;
                // A fresh login resets both harvest-year values to the server default, so any
                // earlier user choice in `SelectedDefaultHarvestYear` is overwritten.
                _preferencesHelper.InitialDefaultHarvestYear = dto.DefaultHarvestYear;

                // The method's result is the result of this insert; the password is stored in the
                // encrypted form the caller passed in.
                return await _userRepository.InsertOrReplaceItemAsync(new UserEntity(dto, encryptedPassword));
            }
            catch (Exception e)
            {
                _puxLogger.Error(ex: e);
                return false;
            }
        }

        /// <summary>
        /// Get user infos
        /// </summary>
        /// <returns></returns>
        public async Task<UserEntity> GetUser()
        {
            try
            {
                // A `UserId` of 0 means no user has been set, so the method returns without
                // querying the repository.
                if (_preferencesHelper.UserId == 0) return null;

                var users = await _userRepository.GetItemsAsync(x => x.Id == _preferencesHelper.UserId);
                if (users?.Any() == true)
                {
                    // Only the first matching row is used. Its `Permissions` come from
                    // `GetUserPermissions`, which can be null if that lookup failed.
                    var user = users.First();
                    user.Permissions = await GetUserPermissions();
                    return user;
                }

                return null;
            }
            catch (Exception e)
            {
                _puxLogger.Error(ex: e);
                return null;
            }
        }

        /// <summary>
        /// Get user password
        /// </summary>
        /// <returns></returns>
        public async Task<string> GetUserEncryptedPassword()
        {
            try
            {
                // Like `GetUser`, this returns null without a query when no user id is stored.
                if (_preferencesHelper.UserId == 0) return null;

                var users = await _userRepository.GetItemsAsync(x => x.Id == _preferencesHelper.UserId);
                if (users?.Any() == true)
                {
                    var user = users.First();
                    // Returns the stored encrypted value unchanged; this method does no
                    // decryption.
                    return user?.EncryptedPassword;
                }

                return null;
            }
            catch (Exception e)
            {
                _puxLogger.Error(ex: e);
                return null;
            }
        }

        /// <summary>
        /// Set user role
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        public async Task<bool> SetUserRole(RoleIdentificationDownDto dto)
        {
            try
            {
                // A null dto or a null or empty role skips everything and falls through to return
                // false.
                if (!string.IsNullOrEmpty(dto?.Role))
                {
                    // The user is looked up by the stored `UserId`. If no row exists for it, the
                    // role is not applied and the method returns false.
                    var user = await _userRepository.GetItemAsync(_preferencesHelper.UserId);
                    if (user != null)
                    {
                        // The match is exact and case-sensitive. For example, "TC" selects the TC
                        // branch, while "tc" or any other non-empty role goes to the agri branch.
                        if (dto.Role == "TC")
                        {
                            _preferencesHelper.SetTC();
                        } else {
                            _preferencesHelper.SetAgri();
                            // A log out empties the company list; the user's stored companies give
                            // it back.
                            await SetUserCompaniesPreferences();
                        }
                        // Writes the user row back after the role preferences change. The method
                        // returns true without checking this update's result.
                        await _userRepository.UpdateItemAsync(user);
                            return true;
                    }
                }

                // Reached when the role is empty or when no stored user matches `UserId`.
                return false;
            }
            catch (Exception e)
            {
                _puxLogger.Error(ex: e);
                return false;
            }
        }

        /// <summary>
        /// Return if the actual token is valid
        /// </summary>
        /// <returns></returns>
        public bool IsTokenValide()
        {
            // Only the refresh token's expiry is checked, not the access token's, because an
            // expired access token can still be renewed. For example, with both tokens present and
            // a refresh expiry one minute ahead, the result is true; when the expiry equals or
            // precedes `DateTime.Now`, it is false.
            return
                !string.IsNullOrEmpty(_preferencesHelper.Token) &&
                !string.IsNullOrEmpty(_preferencesHelper.RefreshToken) &&
                !(_preferencesHelper.RefreshTokenExpirationDate <= DateTime.Now); // check if the client have a refresh token with a valid expiration date, 
                                                                                 // otherwise it will be impossible to refresh the token when the standard token expire
        }

        /// <summary>
        /// Makes sure the current user and company set have one permission row for each
        /// `PermissionCode` value. Any code that has no row is added as `Inaccessible`. Returns
        /// false only when an exception is thrown.
        /// </summary>
        private async Task<bool> SetMissingPermissions()
        {
            try
            {
                // Starts from every value of the enum; stored codes are then removed from this
                // candidate list.
                IEnumerable<PermissionCode> missingPermissions = (PermissionCode[])Enum.GetValues(typeof(PermissionCode));

                // Only rows whose `CompanyIds` equal the current `UserCompanyIds` count, so
                // switching to another company set creates its own full set of rows.
                var userPermissions = await _permissionRepository.GetItemsAsync(x => x.UserId == _preferencesHelper.UserId && x.CompanyIds == _preferencesHelper.UserCompanyIds);
                if (userPermissions?.Any() == true)
                    missingPermissions = missingPermissions.Where(x => !userPermissions.Select(y => y.Code).Contains(x));

                // When every code already has a row, nothing is written and the method returns
                // true. Otherwise the result of the batch insert is returned.
                if (missingPermissions?.Any() == true)
                    return await _permissionRepository.InsertItemsAsync(missingPermissions.Select(x => new PermissionEntity(_preferencesHelper.UserId, x, PermissionAccessLevel.Inaccessible, _preferencesHelper.UserCompanyIds)));

                return true;
            }
            catch (Exception e)
            {
                _puxLogger.Error(ex: e);
                return false;
            }
        }

        /// <summary>
        /// Loads every permission row for the current user. TC users get only the rows for the
        /// current `UserCompanyIds`; other users get all rows whatever their company set. Returns
        /// null on error.
        /// </summary>
        private async Task<IEnumerable<PermissionEntity>> GetUserPermissions()
        {
            try
            {
                var permissions = await _permissionRepository.GetItemsAsync(x => x.UserId == _preferencesHelper.UserId);
                if (_preferencesHelper.IsUserTC)
                {
                    // An empty or null result is returned as it is, without filtering.
                    return permissions?.Any() == true ? permissions.Where(x => x.CompanyIds == _preferencesHelper.UserCompanyIds) : permissions;
                }
                return permissions;
            }
            catch (Exception e)
            {
                _puxLogger.Error(ex: e);
                return null;
            }
        }

        /// <summary>
        /// Returns the newest `UpdatedAt` among this user's stored references of the given type.
        /// For example, rows updated at T1 and T2 with T2 later give T2. Returns null when there
        /// are no such rows or when the query throws.
        /// </summary>
        public async Task<DateTime?> GetReferencesLastUpdateDate(ReferenceType type)
        {
            try
            {
                var entities = await _referencesRepository.GetItemsAsync(x => x.UserId == _preferencesHelper.UserId && x.ReferenceType == type);
                if (entities?.Any() == true)
                    return entities.Max(x => x.UpdatedAt);

                return null;
            }
            catch (Exception e)
            {
                _puxLogger.Error(ex: e);
                return null;
            }
        }

        /// <summary>
        /// Returns every stored reference row for the current user without filtering by type. On
        /// error it returns null, which callers must tell apart from an empty result.
        /// </summary>
        private async Task<IEnumerable<ReferenceEntity>> GetReferences()
        {
            try
            {
                // The filter uses `UserId` at the time of the call, so a later user switch does
                // not change the rows already returned.
                return await _referenceRepository.GetItemsAsync(x => x.UserId == _preferencesHelper.UserId);
            }
            catch (Exception e)
            {
                _puxLogger.Error(ex: e);
                return null;
            }
        }
    }
}
