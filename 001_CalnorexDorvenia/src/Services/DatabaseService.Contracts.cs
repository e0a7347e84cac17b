/*
 * Stores downloaded contract data in local repositories and reads it back for display. A contracts
 * DTO is split into contract rows, one detail row per contract, a single display-direction row and
 * price-objective rows keyed by detail. Reads join contracts to their details, keep only unexpired
 * ones, can filter by harvest year and selected company, and cap the result at 100 ordered by
 * Position. Every method catches its exceptions, logs them and returns a fallback value instead of
 * throwing. SetContracts may call TruncateContracts first, which clears the contract, detail and
 * price-objective tables.
 */
using Calnorex.Dorvenia.Helpers.Interfaces;
using Calnorex.Dorvenia.Model;
using Calnorex.Dorvenia.Model.DTOs.Down;
using Calnorex.Dorvenia.Model.DTOs.Up;
using Calnorex.Dorvenia.Model.Entities;
using Calnorex.Dorvenia.Repositories.Interfaces;
using Calnorex.Dorvenia.Services.Interfaces;
using PageUpX.Core.Log;
using SQLite;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Calnorex.Dorvenia.Services
{
    public partial class DatabaseService : IDatabaseService
    {
        /// <summary>
        /// The price table is dropped and recreated only when it holds rows. The method returns
        /// true even when the drop reports failure, so false means only that an exception was
        /// thrown.
        /// </summary>
        public async Task<bool> TruncatePrices()
        {
            try
            {
                _puxLogger.Info("Suppression des feuilles de prix (truncate)...");
                var prices = await _pricesRepository.GetItemsAsync();
                if (prices is not null && prices.Any())
                    _puxLogger.Info(await _pricesRepository.DropAsync(recreate: true) ? "Feuilles de prix supprimées" : "Données non supprimées");
                return true;
            }
            catch (Exception e)
            {
                _puxLogger.Error(ex: e);
                return false;
            }
        }

        /// <summary>
        /// A null dto returns false at once. When DeleteAll is set and the wipe fails, the method
        /// stops before inserting anything.
        /// </summary>
        public async Task<bool> SetContracts(ContractsDownDto dto)
        {
            try
            {
                if (dto is null) return false;

                if (dto.DeleteAll)
                    if (!await TruncateContracts()) return false;

                // Each contract carries its item's price objectives, which are null when Item is
                // null.
                var entities = dto.Contracts.Select(x => new ContractEntity(x, x.Item?.PriceObjectives)).ToList();

                if (entities is not null && entities.Any())
                {
                    var isInserted = await _contractRepository.InsertOrReplaceItemsAsync(entities);
                    _puxLogger.Info(isInserted ? $"Contrat insérés : {entities.Count()}" : "Données non insérées");

                    // Each detail takes its contract's Id, and its own Id later keys the
                    // price-objective rows.
                    var entitiesDetails = entities?.Select(x => new ContractDetailEntity(x.Item, x.Id, x.PriceObjectives)).ToList();

                    // Dropping and recreating the table leaves exactly one row holding the latest
                    // DisplayDirection. This runs only when the DTO has contracts.
                    await _contractsRepository.DropAsync(recreate: true);
                    await _contractsRepository.InsertItemAsync(new ContractsEntity() { DisplayDirection = dto.DisplayDirection });

                    if (entitiesDetails is not null && entitiesDetails.Any())
                    {
                        isInserted = await _contractDetailRepository.InsertOrReplaceItemsAsync(entitiesDetails);
                        _puxLogger.Info(isInserted ? $"Détails de contrat insérés : {entitiesDetails.Count()}" : "Données non insérées");

                        if (entitiesDetails.Any(detail => detail.PriceObjectives is not null))
                        {
                            // Objectives from all details are flattened, and each is tagged with
                            // its detail's Id and CalnorexId. The flag is true for objectives
                            // equal to the list's last element, so [a, b, c] gives false, false,
                            // true. The query is deferred, so Any, the insert and Count each
                            // rebuild the entities.
                            var toInsert = entitiesDetails
                                .SelectMany(detail => detail.PriceObjectives?
                                    .Select(obj => new ContractPriceObjectEntity(detail.Id, detail.CalnorexId, obj, obj == detail.PriceObjectives.Last()))
                                    ?? Enumerable.Empty<ContractPriceObjectEntity>());

                            if (toInsert is not null && toInsert.Any())
                            {
                                isInserted = await _contractPriceObjectRepository.InsertOrReplaceItemsAsync(toInsert);
                                _puxLogger.Info(isInserted ? $"Prix de contrat insérés : {toInsert.Count()}" : "Données non insérées");
                            }
                        }
                    }
                }

                return true;
            }
            catch (Exception e)
            {
                _puxLogger.Error(ex: e);
                return false;
            }
        }

        /// <summary>
        /// Returns null on any exception.
        /// </summary>
        public async Task<IEnumerable<ContractEntity>> GetContracts(int? harvestYear = null)
        {
            try
            {
                // Expiry is compared with the device's local current time.
                var contracts = await _contractRepository.GetItemsAsync(x => x.ExpirationDate > DateTime.Now);

                if (harvestYear != null)
                    contracts = contracts?.Where(x => x.HarvestYear == harvestYear);

                var details = await _contractDetailRepository.GetItemsAsync();

                // This is an inner join, so a contract with no detail row is dropped, and a
                // contract with two details appears twice.
                var contractAndDetails = contracts.Join(
                    details,
                    contract => contract.Id,
                    detail => detail.ContractId,
                    (contract, detail) =>
                        new
                        {
                            contract = contract,
                            detail = detail
                        }
                );

                // The comment is copied onto the contract inside a lazy Select, so it is applied
                // only when the caller enumerates the result.
                contracts = contractAndDetails.Select(x => { x.contract.DetailComments = x.detail.Comment; return x.contract; });

                // A company id of 0 means no company is selected, so contracts of all companies
                // are returned.
                if (_preferencesHelper.SelectedCompanyId != 0)
                    return contracts?.Where(x => x.CompanyId == _preferencesHelper.SelectedCompanyId).OrderBy(x => x.Position).Take(100);
                else
                    return contracts?.OrderBy(x => x.Position).Take(100);
            }
            catch (Exception ex)
            {
                _puxLogger.Error(ex: ex);
                return null;
            }
        }

        /// <summary>
        /// Defaults to true when no row exists and also on error. Errors here go to the console,
        /// not the logger.
        /// </summary>
        public async Task<bool> GetContractsDisplayDirection()
        {
            try
            {
                var contracts = await _contractsRepository.GetItemsAsync();
                return contracts?.FirstOrDefault()?.DisplayDirection ?? true;
            }
            catch (Exception e)
            {
                Console.WriteLine(value: e);
                return true;
            }
        }

        /// <summary>
        /// Unlike GetContracts, this does not skip expired contracts. It returns the newest
        /// UpdatedAt, or null when there are no rows.
        /// </summary>
        public async Task<DateTime?> GetContractsLastUpdate(int? harvestYear)
        {
            try
            {
                IEnumerable<ContractEntity> entities;
                if (harvestYear != null)
                    entities = await _contractRepository.GetItemsAsync(x => x.HarvestYear == harvestYear);
                else
                    entities = await _contractRepository.GetItemsAsync();

                if (entities?.Any() is true)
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
        /// Expired contracts count here. All rows are loaded and then filtered by year in memory.
        /// </summary>
        public async Task<bool> IsContractAvailable(int? harvestYear = null)
        {
            try
            {
                var entities = await _contractRepository.GetItemsAsync();

                if (harvestYear is not null)
                    return entities?.Any(x => x.HarvestYear == harvestYear) is true;

                return entities?.Any() is true;
            }
            catch (Exception e)
            {
                _puxLogger.Error(ex: e);
                return false;
            }
        }

        /// <summary>
        /// Clears contracts, details and price objectives in that order. isDeleted is
        /// AND-accumulated, so one failed delete makes the result false while later tables are
        /// still cleared. Empty tables count as success.
        /// </summary>
        public async Task<bool> TruncateContracts()
        {
            try
            {
                _puxLogger.Info("Suppression des contrats (truncate)...");

                var isDeleted = true;

                var contracts = await _contractRepository.GetItemsAsync();
                if (contracts?.Any() is true)
                    isDeleted &= await _contractRepository.DeleteItemsAsync(contracts);
                _puxLogger.Info(isDeleted ? $"Contrats supprimés : {contracts.Count()}" : "Données non supprimées");

                var contractDetails = await _contractDetailRepository.GetItemsAsync();
                if (contractDetails?.Any() is true)
                    isDeleted &= await _contractDetailRepository.DeleteItemsAsync(contractDetails);
                _puxLogger.Info(isDeleted ? $"Détails de contrat supprimés : {contractDetails.Count()}" : "Données non supprimées");

                var contractPrices = await _contractPriceObjectRepository.GetItemsAsync();
                if (contractPrices?.Any() is true)
                    isDeleted &= await _contractPriceObjectRepository.DeleteItemsAsync(contractPrices);
                _puxLogger.Info(isDeleted ? $"Prix de contrat supprimés : {contractPrices.Count()}" : "Données non supprimées");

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
