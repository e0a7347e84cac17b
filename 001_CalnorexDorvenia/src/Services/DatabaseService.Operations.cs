/*
 * Reads contract and operation data from local repositories and writes a downloaded operations
 * payload into them. Every method catches all exceptions, logs them and returns null or false
 * instead of throwing. SetOperations stores a header entity, then its operations, then one detail
 * per operation, then the details' price objectives. When the payload asks for it, SetOperations
 * first calls TruncateOperations, which clears those same four stores for the current user. The
 * remaining getters read contract data or filter stored operations by harvest year.
 */
using Calnorex.Dorvenia.Commons.Enums;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Calnorex.Dorvenia.Model.DTOs.Down;
using Calnorex.Dorvenia.Model.DTOs.Up;
using Calnorex.Dorvenia.Model.EntityWrappers;
using Calnorex.Dorvenia.Services.Interfaces;
using PageUpX.Core.Log;
using System;
using Calnorex.Dorvenia.Helpers.Interfaces;
using Calnorex.Dorvenia.Model.Entities;
using Calnorex.Dorvenia.Model.Entities.Interfaces.Base;
using Calnorex.Dorvenia.Repositories.Interfaces;

namespace Calnorex.Dorvenia.Services
{
    public partial class DatabaseService : IDatabaseService
    {
        #region Getters from entity

        /// <summary>
        /// Builds the ids of contract details that have at least one action id, then appends the
        /// ContractDetailId of every price object. Nothing is deduplicated: details A (actions [1])
        /// and B (no actions), with price objects for A and C, give [A, A, C]. Returns null on any
        /// exception.
        /// </summary>
        public async Task<IEnumerable<string>> ContractIdsWithBottomSheetAvailable()
        {
            try
            {
                var ids = new List<string>();
                var details = await _contractDetailRepository.GetItemsAsync();
                if (details?.Any(x => x.ActionIds?.Any() == true) == true) 
                    ids.AddRange(details.Where(x => x.ActionIds?.Any() == true).Select(x => x.Id));
                var objectifs = await _contractPriceObjectRepository.GetItemsAsync();
                if (objectifs?.Any() == true)
                    ids.AddRange(objectifs.Select(x => x.ContractDetailId));
                return ids;
            }
            catch (Exception e)
            {
                _puxLogger.Error(ex: e);
                return null;
            }
        }

        public async Task<OfferGroupItemEntityWrapper> GetContractToOfferWrapper(string contractId)
        {
            try
            {
                var contracts = await _contractRepository.GetItemsAsync(x => x.Id == contractId);
                var details = await _contractDetailRepository.GetItemsAsync(x => x.ContractId == contractId);
                // Action and offer-type references are limited to the current user.
                var actions = await _referenceRepository.GetItemsAsync(x => x.Type == ReferenceType.Action && x.UserId == _preferencesHelper.UserId);
                var types = await _referenceRepository.GetItemsAsync(x => x.Type == ReferenceType.Offre && x.UserId == _preferencesHelper.UserId);
                // Price objects are selected by comparing their ContractDetailId with the contract
                // id passed in.
                var objectifs = await _contractPriceObjectRepository.GetItemsAsync(x => x.ContractDetailId == contractId);

                // Inner-joins the contract with its details on Id and ContractId and keeps only
                // the first pair, so the result is null when the contract has no detail. Actions
                // are kept when the detail's ActionIds contain their ReferenceId. Each price
                // object is converted with a flag that is true when it equals the last object. The
                // type short name comes from the reference whose ReferenceId matches the detail's
                // TypeId, or is null when none matches.
                return contracts.Join(details,
                        contract => contract.Id,
                        detail => detail.ContractId,
                        (contract, detail) =>
                            new OfferGroupItemEntityWrapper(
                                contract,
                                detail,
                                actions?.Where(action => detail.ActionIds?.Any() == true && detail.ActionIds.Contains(action.ReferenceId)),
                                objectifs?.Select(obj => obj.ConvertToOfferObjectif(obj == objectifs?.Last())),
                                types?.FirstOrDefault(type => type.ReferenceId == detail.TypeId)?.ShortName))
                    ?.FirstOrDefault();
            }
            catch (Exception e)
            {
                _puxLogger.Error(ex: e);
                return null;
            }
        }
        #endregion

        #region Setters from dtos
        public async Task<bool> SetOperations(OperationsDownDto dto)
        {
            try
            {
                // A null payload returns false without touching storage.
                if (dto == null) return false;
                // When DeleteAll is set and truncation reports failure, the method returns false
                // before inserting anything.
                if (dto.DeleteAll) if (!await TruncateOperations()) return false;

                // The header is stored first because its Id is passed to every OperationEntity
                // built below.
                var entity = new OperationsEntity(dto);
                await _operationsRepository.InsertOrReplaceItemAsync(entity);

                // This is a deferred query, so each later use (Any, the insert, Count, the detail
                // projection) builds fresh OperationEntity objects from dto.Operations.
                var entities = dto.Operations?.Select(x => new OperationEntity(x, entity.Id));
                if (entities?.Any() == true)
                {
                    var inserted = await _operationRepository.InsertOrReplaceItemsAsync(entities);
                    // The insert result is only logged; the method carries on and can still return
                    // true.
                    _puxLogger.Info(inserted ? $"Opérations insérées : {entities.Count()}" : "Données non insérées");

                    // Builds one detail per operation from the operation's Details, keyed by the
                    // operation's Id.
                    var details = entities.Select(x => new OperationDetailEntity(x.Details,x.Id));
                    inserted = await _operationDetailRepository.InsertOrReplaceItemsAsync(details);
                    _puxLogger.Info(inserted ? $"Détails d'opérations insérées : {details.Count()}" : "Données non insérées");

                    if (details.Any(x => x.PriceObjectives?.Any() == true))
                    {
                        // Flattens every detail's price objectives and flags the one equal to that
                        // detail's last objective. Details with null objectives contribute
                        // nothing.
                        var toInsert = details.SelectMany(detail =>
                            detail.PriceObjectives?.Select(obj => new OperationPriceObjectiveEntity(detail.Id, detail.CalnorexId, obj, obj == detail.PriceObjectives.Last()))
                            ?? Enumerable.Empty<OperationPriceObjectiveEntity>());
                        inserted = await _operationPriceRepository.InsertOrReplaceItemsAsync(toInsert);
                        _puxLogger.Info(inserted ? $"Opération prix insérées : {toInsert.Count()}" : "Données non insérées");
                    }
                }

                // Returns true once the steps complete, even if an insert above reported false.
                return true;
            }
            catch (Exception e)
            {
                _puxLogger.Error(ex: e);
                return false;
            }
        }
        #endregion

        #region Truncate
        /// <summary>
        /// Deletes the current user's header, operations, details and price objectives, in that
        /// order. Each step ANDs its result into isDeleted, so a single failure makes the method
        /// return false while the later steps still run.
        /// </summary>
        public async Task<bool> TruncateOperations()
        {
            try
            {
                _puxLogger.Info("Suppression des opérations (truncate)...");
                // Delete entities
                var isDeleted = true;
                // The rows are fetched before deletion only to count them for the log message.
                var toDelete = await _operationsRepository.GetItemsAsync(x => x.UserId == _preferencesHelper.UserId);
                isDeleted = await _operationsRepository.DeleteItemsAsync(x => x.UserId == _preferencesHelper.UserId);
                _puxLogger.Info(isDeleted ? $"Opérations supprimées : {toDelete.Count()}" : "Données non supprimée");

                // Delete items
                var toDeleteItems = await _operationRepository.GetItemsAsync(x => x.UserId == _preferencesHelper.UserId);
                isDeleted &= await _operationRepository.DeleteItemsAsync(x => x.UserId == _preferencesHelper.UserId);
                _puxLogger.Info(isDeleted ? $"Opération supprimées : {toDeleteItems.Count()}" : "Données non supprimée");

                // Delete details
                var toDeleteDetails = await _operationDetailRepository.GetItemsAsync(x => x.UserId == _preferencesHelper.UserId);
                isDeleted &= await _operationDetailRepository.DeleteItemsAsync(x => x.UserId == _preferencesHelper.UserId);
                _puxLogger.Info(isDeleted ? $"Opération détails supprimées : {toDeleteDetails.Count()}" : "Données non supprimée");

                // Delete price objectif
                var toDeletePrice = await _operationPriceRepository.GetItemsAsync(x => x.UserId == _preferencesHelper.UserId);
                isDeleted &= await _operationPriceRepository.DeleteItemsAsync(x => x.UserId == _preferencesHelper.UserId);
                _puxLogger.Info(isDeleted ? $"Opération prix supprimées : {toDeletePrice.Count()}" : "Données non supprimée");

                return isDeleted;
            }
            catch (Exception e)
            {
                _puxLogger.Error(ex: e);
                return false;
            }
        }
        #endregion

        #region Operation
        /// <summary>
        /// Returns the first stored header without filtering by user, or null when none exists or
        /// an error occurs.
        /// </summary>
        public async Task<OperationsEntity> GetOperations()
        {
            try
            {
                var operations = await _operationsRepository.GetItemsAsync();
                return operations?.FirstOrDefault();
            }
            catch (Exception e)
            {
                _puxLogger.Error(ex: e);
                return null;
            }
        }

        public async Task<IEnumerable<OperationEntity>> GetOperationEntities(int harvestYear)
        {
            try
            {
                // Filters stored operations on Recolte matching harvestYear. Returns null on
                // error, which callers can tell apart from an empty result.
                var operationEntities = await _operationRepository.GetItemsAsync(x => x.Recolte == harvestYear);
                return operationEntities;
            }
            catch (Exception e)
            {
                _puxLogger.Error(ex: e);
                return null;
            }
        }

        public async Task<bool> IsOperationAvailable(int harvestYear)
        {
            try
            {
                var entities = await _operationRepository.GetItemsAsync(x => x.Recolte == harvestYear);
                // Returns false both when no operation matches the year and when the query fails.
                return entities?.Any() == true;
            }
            catch (Exception e)
            {
                _puxLogger.Error(ex: e);
                return false;
            }
        }
        #endregion
    }
}
