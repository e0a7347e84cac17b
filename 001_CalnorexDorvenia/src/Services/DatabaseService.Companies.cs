/*
 * Keeps the local company data in step with the server and reads it back for the current user,
 * using one repository each for companies, sites and contacts, plus separate stores for personal
 * data, cards and card items. SetCompanies applies a downloaded batch in a fixed order: optional
 * full wipe, company upsert, deletion and reinsertion of the received companies' sites and
 * contacts, cleanup of obsolete companies, then user preferences. The read methods filter every
 * table by the UserId from the preferences helper and join the rows in memory. Each method logs
 * any exception and returns false or null instead of throwing.
 */
using Calnorex.Dorvenia.Model.DTOs.Down;
using Calnorex.Dorvenia.Model.Entities;
using Calnorex.Dorvenia.Model.EntityWrappers;
using Calnorex.Dorvenia.Services.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Calnorex.Dorvenia.Services
{
    public partial class DatabaseService : IDatabaseService
    {
        public async Task<bool> TruncateMyDatas()
        {
            try
            {
                _puxLogger.Info("Suppression de mes données (truncate)...");

                // Each flag starts true, so a table that is already empty counts as successfully
                // cleared.
                var isDeleted = true;
                var isCardDeleted = true;
                var isCardItemDeleted = true;

                var myDatasEntities = await _myDatasRepository.GetItemsAsync();

                if (myDatasEntities?.Any() == true)
                {
                    isDeleted = await _myDatasRepository.DeleteItemsAsync(myDatasEntities);
                    _puxLogger.Info(isDeleted ? $"Mes données supprimées : {myDatasEntities.Count()}" :
                        "Données non supprimées");
                }

                var cardEntities = await _cardRepository.GetItemsAsync();

                if (cardEntities?.Any() == true)
                {
                    isCardDeleted = await _cardRepository.DeleteItemsAsync(cardEntities);
                    _puxLogger.Info(isCardDeleted ? $"Cartes supprimées : {cardEntities.Count()}" : 
                        "Données non supprimées");
                }

                // The card ids come from the list read before the cards were deleted, so this
                // still finds the items of the cards just removed.
                var cardItemEntities = await _cardItemRepository.GetItemsAsync(x => cardEntities.Select(card => card.Id).Contains(x.CardId));

                if (cardItemEntities?.Any() == true)
                {
                    isCardItemDeleted = await _cardItemRepository.DeleteItemsAsync(cardItemEntities);
                    _puxLogger.Info(isCardItemDeleted ? $"Cartes (items) supprimées : {cardItemEntities.Count()}" :
                        "Données non supprimées");
                }

                // The three deletions run in sequence without a transaction, so a false result can
                // leave some tables already emptied.
                return isDeleted && isCardDeleted && isCardItemDeleted;
            }
            catch (Exception e)
            {
                _puxLogger.Error(null, e);
                return false;
            }
        }

        public async Task<DateTime?> GetCompaniesLastUpdateDate()
        {
            try
            {
                var entities = await _companyRepository.GetItemsAsync(x => x.UserId == _preferencesHelper.UserId);

                if (entities?.Any() == true)
                    return entities.Max(x => x.UpdatedAt);

                return null;
            }
            catch (Exception e)
            {
                _puxLogger.Error(null, e);
                return null;
            }
        }

        public async Task<bool> SetCompanies(CompaniesDownDto dto)
        {
            try
            {
                if (dto == null)
                    return false;

                // The wipe runs before the upsert, so a batch with DeleteAll and an empty company
                // list leaves no companies.
                if (dto.DeleteAll)
                    await TruncateCompanies();

                // With a null or empty company list every write step is skipped, but the
                // preferences step below still runs.
                if (dto.Companies?.Any() == true)
                {
                    var insertUpdateCompaniesResult = await _companyRepository.InsertOrReplaceItemsAsync(dto.Companies.Select(x => new CompanyEntity(x)));

                    // An early false return does not undo earlier writes, so companies can be
                    // saved while their sites or contacts are not.
                    if (!insertUpdateCompaniesResult)
                        return false;

                    _puxLogger.Info($"Sociétés insérées ou mises à jour :{dto.Companies.Count()}");
                    _puxLogger.Info("Suppression des sites et contacts des sociétés reçues...");

                    // Distinct keeps each company id once even if the batch repeats a company.
                    var companyIds = dto.Companies.Select(x => x.CalnorexId).Distinct();

                    // Existing sites and contacts of the received companies are removed first, so
                    // entries dropped on the server do not remain after the reinsert below.
                    if (!await DeleteCompaniesSites(companyIds))
                        return false;

                    if (!await DeleteCompaniesContacts(companyIds))
                        return false;

                    var insertSitesResult = await _siteRepository.InsertOrReplaceItemsAsync(dto.Companies
                        .SelectMany(x => x.Sites.Select(site => new SiteEntity(site))));

                    if (!insertSitesResult)
                        return false;

                    _puxLogger.Info($"Sites insérés :{dto.Companies.SelectMany(x => x.Sites).Count()}");

                    var insertContactsResult = await _contactRepository.InsertOrReplaceItemsAsync(dto.Companies
                        .SelectMany(x => x.Contacts.Select(contact => new ContactEntity(contact))));

                    if (!insertContactsResult)
                        return false;

                    _puxLogger.Info($"Contacts insérés :{dto.Companies.SelectMany(x => x.Contacts).Count()}");

                    // This cleanup runs only after all inserts have succeeded.
                    if (!await DeleteObsoleteCompanies())
                        return false;
                }

                // Users flagged IsUserTC skip the company preferences update.
                if (!_preferencesHelper.IsUserTC)
                    await SetUserCompaniesPreferences();

                return true;
            }
            catch (Exception e)
            {
                _puxLogger.Error(null, e);
                return false;
            }
        }

        public async Task<IEnumerable<CompanyEntityWrapper>> GetCompanies()
        {
            try
            {
                var companies = await _companyRepository.GetItemsAsync(x => x.UserId == _preferencesHelper.UserId);
                var sites = await _siteRepository.GetItemsAsync(x => x.UserId == _preferencesHelper.UserId);
                var contacts = await _contactRepository.GetItemsAsync(x => x.UserId == _preferencesHelper.UserId);

                // The Select is lazy, so the wrappers, and their site and contact filters, are
                // built when the caller enumerates the result. A null sites or contacts list gives
                // the wrapper a null collection.
                return companies?.Select(company => new CompanyEntityWrapper(
                    company,
                    sites?.Where(x => x.CalnorexCompanyId == company.CalnorexId),
                    contacts?.Where(contact => contact.CompanyId == company.CalnorexId)));
            }
            catch (Exception e)
            {
                _puxLogger.Error(null, e);
                return null;
            }
        }

        public async Task<IEnumerable<CompanyEntityWrapper>> GetCompanies(long companyId)
        {
            try
            {
                var companies = await _companyRepository
                    .GetItemsAsync(x => x.UserId == _preferencesHelper.UserId && (x.CalnorexId == companyId || x.ParentId == companyId));
                // All of the user's sites and contacts are loaded and then filtered in memory for
                // each returned company.
                var sites = await _siteRepository.GetItemsAsync(x => x.UserId == _preferencesHelper.UserId);
                var contacts = await _contactRepository.GetItemsAsync(x => x.UserId == _preferencesHelper.UserId);

                return companies?.Select(company => new CompanyEntityWrapper(
                    company,
                    sites?.Where(x => x.CalnorexCompanyId == company.CalnorexId),
                    contacts?.Where(contact => contact.CompanyId == company.CalnorexId)));
            }
            catch (Exception e)
            {
                _puxLogger.Error(null, e);
                return null;
            }
        }

        public async Task<Dictionary<long, string>> GetIndexedCompanies()
        {
            try
            {
                var entities = await _companyRepository.GetItemsAsync(x => x.UserId == _preferencesHelper.UserId);

                // DistinctBy keeps the first row for each CalnorexId, so ToDictionary does not
                // throw on duplicate keys.
                return entities.DistinctBy(x => x.CalnorexId).ToDictionary(x => x.CalnorexId, x => x.Name);
            }
            catch (Exception e)
            {
                // A failed lookup returns null, not an empty dictionary, so callers must check for
                // null.
                _puxLogger.Error(null, e);
                return null;
            }
        }
    }
}
