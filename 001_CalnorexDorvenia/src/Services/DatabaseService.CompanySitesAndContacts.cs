/*
 * Reads and deletes locally stored companies, sites, contacts, home quotations, generic home cards
 * and TC deliveries through their repositories. Each method wraps its repository calls in
 * try/catch, logs errors through _puxLogger, and returns false, null or an empty string instead of
 * throwing. The delete methods first fetch the matching entities, then delete them, and report
 * success when there was nothing to delete. Company, site and contact queries are limited to
 * _preferencesHelper.UserId, while the quotation, generic card and TC delivery queries here apply
 * no user filter. DeleteObsoleteCompanies passes the CalnorexId values of the companies it removes
 * on to DeleteCompaniesSites and DeleteCompaniesContacts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Calnorex.Dorvenia.Helpers.Interfaces;
using Calnorex.Dorvenia.Model;
using Calnorex.Dorvenia.Model.DTOs.Down;
using Calnorex.Dorvenia.Model.DTOs.Up;
using Calnorex.Dorvenia.Model.EntityWrappers;
using Calnorex.Dorvenia.Model.Entities;
using Calnorex.Dorvenia.Services.Interfaces;
using PageUpX.Core.Log;
using PageUpX.DataAccess;
using System.Linq.Expressions;

namespace Calnorex.Dorvenia.Services
{
    public partial class DatabaseService : IDatabaseService
    {
        /// <summary>
        /// Clears all of the current user's companies, sites and contacts, not only the ones
        /// flagged for deletion. The three deletions run one after another and do not depend on
        /// each other, so a false result from one does not skip the next.
        /// </summary>
        public async Task<bool> TruncateCompanies()
        {
            try
            {
                _puxLogger.Info("Suppression des sociétés (truncate)...");
                
                // Each flag starts true, so a table with no rows for the user counts as a success.
                var isDeleted = true;
                var isSiteDeleted = true;
                var isContactDeleted = true;
                
                // Delete Companies
                var companyEntities = await _companyRepository.GetItemsAsync(x => x.UserId == _preferencesHelper.UserId);
                // The `?.Any() == true` check treats a null result the same as an empty one and
                // skips the delete call.
                if (companyEntities?.Any() == true)
                {
                    isDeleted = await _companyRepository.DeleteItemsAsync(companyEntities);
                    _puxLogger.Info(isDeleted ? $"Sociétés supprimées : {companyEntities.Count()}" : "Données non supprimées");
                }
                
                // Delete Sites
                var siteEntities = await _siteRepository.GetItemsAsync(x => x.UserId == _preferencesHelper.UserId);
                if (siteEntities?.Any() == true)
                {
                    isSiteDeleted = await _siteRepository.DeleteItemsAsync(siteEntities);
                    _puxLogger.Info(isSiteDeleted ? $"Sites supprimés : {siteEntities.Count()}" : "Données non supprimées");
                }
                
                // Delete Contacts
                var contactEntities = await _contactRepository.GetItemsAsync(x => x.UserId == _preferencesHelper.UserId);
                if (contactEntities?.Any() == true)
                {
                    isContactDeleted = await _contactRepository.DeleteItemsAsync(contactEntities);
                    _puxLogger.Info(isContactDeleted ? $"Contacts supprimés : {contactEntities.Count()}" : "Données non supprimées");
                }

                // True only if every attempted deletion succeeded, for example companies true,
                // sites false, contacts true gives false.
                return isDeleted && isSiteDeleted && isContactDeleted;
            }
            catch (Exception e)
            {
                // An exception stops the remaining steps, and deletions already done are not
                // rolled back here.
                _puxLogger.Error(ex: e);
                return false;
            }
        }
        
        /// <summary>
        /// Removes companies flagged ToDelete, then the current user's sites and contacts attached
        /// to them by CalnorexId.
        /// </summary>
        private async Task<bool> DeleteObsoleteCompanies()
        {
            try
            {
                _puxLogger.Info("Suppression des sociétés à supprimer...");
                
                var isDeleted = true;
                
                // Delete Companies
                var entities = await _companyRepository.GetItemsAsync(x => x.ToDelete);
                if (entities?.Any() == true)
                {
                    // Select and Distinct are deferred LINQ, so the ids are computed from the
                    // in-memory entities each time the site and contact queries enumerate them,
                    // which still works after the companies are deleted from storage.
                    var companyIds = entities.Select(x => x.CalnorexId).Distinct();
                    
                    // With &= a failed company delete still lets sites and contacts be attempted,
                    // but the final result stays false.
                    isDeleted &= await _companyRepository.DeleteItemsAsync(entities);
                    // At this point isDeleted reflects only the company deletion.
                    _puxLogger.Info(isDeleted ? $"Sociétés supprimées : {entities.Count()}" : "Données non supprimées");
                    
                    // Both helpers catch their own exceptions and return false, so an error while
                    // deleting sites does not prevent contacts from being deleted.
                    isDeleted &= await DeleteCompaniesSites(companyIds);
                    isDeleted &= await DeleteCompaniesContacts(companyIds);
                    
                    return isDeleted;
                }

                return true; // No entities to delete so it's OK
            }
            catch (Exception e)
            {
                _puxLogger.Error(ex: e);
                return false;
            }
        }
        
        /// <summary>
        /// Deletes the current user's sites whose CalnorexCompanyId is in companyIds. An empty id
        /// list matches nothing and returns true.
        /// </summary>
        private async Task<bool> DeleteCompaniesSites(IEnumerable<long> companyIds)
        {
            try
            {
                var isDeleted = true;
                var entities = await _siteRepository.GetItemsAsync(x => x.UserId == _preferencesHelper.UserId && companyIds.Contains(x.CalnorexCompanyId));
                if (entities?.Any() == true)
                {
                    isDeleted = await _siteRepository.DeleteItemsAsync(entities);
                    _puxLogger.Info(isDeleted ? $"Sites supprimés : {entities.Count()}" : "Données non supprimées");
                }
                return isDeleted;
            }
            catch (Exception e)
            {
                _puxLogger.Error(ex: e);
                return false;
            }
        }
        
        private async Task<bool> DeleteCompaniesContacts(IEnumerable<long> companyIds)
        {
            try
            {
                var isDeleted = true;
                // Contacts link to a company through CompanyId, while sites use CalnorexCompanyId;
                // both are matched against the company CalnorexId values.
                var entities = await _contactRepository.GetItemsAsync(x => x.UserId == _preferencesHelper.UserId && companyIds.Contains(x.CompanyId));
                if (entities?.Any() == true)
                {
                    isDeleted = await _contactRepository.DeleteItemsAsync(entities);
                    _puxLogger.Info(isDeleted ? $"Contacts supprimés : {entities.Count()}" : "Données non supprimées");
                }
                return isDeleted;
            }
            catch (Exception e)
            {
                _puxLogger.Error(ex: e);
                return false;
            }
        }

        /// <summary>
        /// Returns null when an exception occurs, so callers must handle null as well as an empty
        /// result.
        /// </summary>
        public async Task<IEnumerable<ContactEntity>> GetCompanyContacts(long companyId)
        {
            try
            {
                return await _contactRepository.GetItemsAsync(x => x.UserId == _preferencesHelper.UserId && x.CompanyId == companyId);
            }
            catch (Exception e)
            {
                _puxLogger.Error(ex: e);
                return null;
            }
        }
        
        /// <summary>
        /// Sites are matched on CalnorexCompanyId, so companyId must be a CalnorexId value, as in
        /// DeleteCompaniesSites.
        /// </summary>
        public async Task<IEnumerable<SiteEntity>> GetCompanySites(long companyId)
        {
            try
            {
                return await _siteRepository.GetItemsAsync(x => x.UserId == _preferencesHelper.UserId && x.CalnorexCompanyId == companyId);
            }
            catch (Exception e)
            {
                _puxLogger.Error(ex: e);
                return null;
            }
        }
        
        /// <summary>
        /// This method has no try/catch of its own, so an exception thrown while writing
        /// preferences reaches the caller.
        /// </summary>
        private async Task SetUserCompaniesPreferences()
        {
            var userCompanies = await GetCompanies();
            // When the user has no companies (null or empty), UserCompanyIds keeps its previous
            // value instead of being cleared. Otherwise the ids are joined with dashes, for
            // example 12 and 57 become "12-57".
            if (userCompanies?.Any() == true)
            {
                // If user has only one company, select it for auto-done actions
                if (userCompanies.Count() == 1)
                {
                    var company = userCompanies.First();
                    // Only unset values (0 or empty name) are filled, so an existing selection is
                    // kept. The folder falls back to the company itself when ParentId is null, for
                    // example ParentId null and CompanyId 42 give SelectedFolderId 42.
                    if (_preferencesHelper.SelectedFolderId == 0)
                        _preferencesHelper.SelectedFolderId = company.ParentId ?? company.CompanyId;
                    if (_preferencesHelper.SelectedCompanyId == 0)
                        _preferencesHelper.SelectedCompanyId = company.CompanyId;
                    if (string.IsNullOrEmpty(_preferencesHelper.SelectedCompanyName))
                        _preferencesHelper.SelectedCompanyName = company.CompanyName;
                }
                
                // Always update list of user companies
                _preferencesHelper.UserCompanyIds = string.Join("-", userCompanies.Select(x => x.CompanyId));
            }
        }
        
        private async Task<bool> DeleteObsoleteQuotations()
        {
            try
            {
                _puxLogger.Info("Suppression des cotations (accueil) périmées et à supprimer...");
                
                var isDeleted = true;
                // Selects quotations flagged ToDelete or whose ExpirationDate is already before
                // the local DateTime.Now. The query applies no user filter.
                var entities = await _quotationRepository.GetItemsAsync(x => x.ToDelete || x.ExpirationDate < DateTime.Now);
                if (entities?.Any() == true)
                {
                    isDeleted = await _quotationRepository.DeleteItemsAsync(entities);
                    _puxLogger.Info(isDeleted ? $"Cotations (accueil) supprimées : {entities.Count()}" : "Données non supprimées");
                }

                return isDeleted;
            }
            catch (Exception e)
            {
                _puxLogger.Error(ex: e);
                return false;
            }
        }

        public async Task<IEnumerable<QuotationEntity>> GetQuotations()
        {
            try
            {
                // Keeps quotations expiring strictly after now. A quotation whose ExpirationDate
                // equals the current instant is neither returned here nor removed by
                // DeleteObsoleteQuotations, which uses <.
                return await _quotationRepository.GetItemsAsync(x => x.ExpirationDate > DateTime.Now);
            }
            catch (Exception ex)
            {
                _puxLogger.Error(ex: ex);
                return null;
            }
        }

        public async Task<string> GetQuotationsDiffTime()
        {
            try
            {
                // Reads DiffTime from the first record returned by _quotationsRepository, which is
                // a separate field from _quotationRepository.
                var quotations = await _quotationsRepository?.GetItemsAsync();
                if (quotations?.Any() == true)
                    return quotations.First().DiffTime;
                
                // An empty string means no record was found. The catch block returns the same
                // value on error, so callers cannot tell the two cases apart.
                return string.Empty;
            }
            catch (Exception e)
            {
                _puxLogger.Error(ex: e);
                return "";
            }
        }
        
        /// <summary>
        /// Removes every stored generic card, with no flag, expiry or user condition.
        /// </summary>
        private async Task<bool> DeleteGenericCards()
        {
            try
            {
                _puxLogger.Info("Suppression des cartes générique (accueil)...");
                
                var isDeleted = true;
                var entities = await _cardHomeGenericRepository.GetItemsAsync();
                if (entities?.Any() == true)
                {
                    isDeleted = await _cardHomeGenericRepository.DeleteItemsAsync(entities);
                    _puxLogger.Info(isDeleted ? $"Cartes génériques (accueil) supprimées : {entities.Count()}" : "Données non supprimées");
                }

                return isDeleted;
            }
            catch (Exception e)
            {
                _puxLogger.Error(ex: e);
                return false;
            }
        }

        public async Task<IEnumerable<CardHomeGenericEntity>> GetGenerics()
        {
            try
            {
                return await _cardHomeGenericRepository.GetItemsAsync();
            }
            catch (Exception ex)
            {
                _puxLogger.Error(ex: ex);
                return null;
            }
        }

        /// <summary>
        /// Returns the greatest UpdatedAt among TC deliveries that have not expired. It returns
        /// null when there are none or when an error occurs.
        /// </summary>
        public async Task<DateTime?> GetDeliveriesTCLastUpdateDate()
        {
            try
            {
                var entities = await _tcDeliveryRepository.GetItemsAsync(x => x.ExpirationDate > DateTime.Now);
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
        /// Uses the same expiry filter as GetDeliveriesTCLastUpdateDate, so the date that method
        /// returns always comes from this set.
        /// </summary>
        public async Task<IEnumerable<BaseDeliveryEntity>> GetDeliveriesTC()
        {
            try
            {
                return await _tcDeliveryRepository.GetItemsAsync(x => x.ExpirationDate > DateTime.Now);
            }
            catch (Exception ex)
            {
                _puxLogger.Error(ex: ex);
                return null;
            }
        }

        /// <summary>
        /// Returns true whenever DropAsync does not throw, even if it reports false. Its result is
        /// only written to the log.
        /// </summary>
        public async Task<bool> TruncateDeliveriesTC()
        {
            try
            {
                _puxLogger.Info("Suppression des livraisons TC (truncate)...");
                
                _puxLogger.Info(await _tcDeliveryRepository.DropAsync(true) ? "Livraisons TC supprimées" : "Données non supprimées");
                return true;
            }
            catch (Exception e)
            {
                _puxLogger.Error(ex: e);
                return false;
            }
        }
        
        /// <summary>
        /// Same rule as DeleteObsoleteQuotations: entities flagged ToDelete or already expired are
        /// deleted, with no user filter.
        /// </summary>
        private async Task<bool> DeleteObsoleteDeliveriesTC()
        {
            try
            {
                _puxLogger.Info("Suppression des livraisons TC périmées et à supprimer...");
                
                var isDeleted = true;
                var entities = await _tcDeliveryRepository.GetItemsAsync(x => x.ToDelete || x.ExpirationDate < DateTime.Now);
                if (entities?.Any() == true)
                {
                    isDeleted = await _tcDeliveryRepository.DeleteItemsAsync(entities);
                    _puxLogger.Info(isDeleted ? $"Livraisons TC supprimées : {entities.Count()}" : "Données non supprimées");
                }

                return isDeleted;
            }
            catch (Exception e)
            {
                _puxLogger.Error(ex: e);
                return false;
            }
        }
    }
}
