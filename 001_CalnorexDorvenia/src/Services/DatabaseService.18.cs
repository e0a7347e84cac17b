using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Calnorex.Dorvenia.Helpers;
using Calnorex.Dorvenia.Model.DTOs.Down;
using Calnorex.Dorvenia.Model.Entities;
using Calnorex.Dorvenia.Model.EntityWrappers;
using Calnorex.Dorvenia.Repositories.Interfaces;
using Calnorex.Dorvenia.Services.Interfaces;
using PageUpX.Core.Log;

namespace Calnorex.Dorvenia.Services
{
    public partial class DatabaseService : IDatabaseService
    {
        /// <summary>
        /// Sauvegarde la première partie des données d'une cerétrace (métales et armaturation face avant)
        /// </summary>
        /// <param name="harvestYear">Année de la récolte</param>
        /// <param name="dto">
        /// Données de la partie renvoyées par l'API.
        /// Si la liste des éléments est nulle, les éléments de la cérétrace existants pour cette partie sont supprimés.
        /// Si la liste des éléments est vide, les éléments existants sont conservés, et Synched passe à 1 (car on suppose que si la
        /// clé de synchro est non nulle, cela veut dire que la partie a déjà été validée).
        /// </param>
        /// <returns>True si la sauvegarde s'est bien passée</returns>
        public async Task<bool> SetCeretraceFirstPart(int harvestYear, CeretraceDownDto dto)
        {
            try
            {
                // Cas particulier des cérétraces récupérées avec une clé de synchro mais sans données : on passe le flag Synched à 1 s'il ne l'est pas déjà
                if (dto.Elements == null)
                    return false;

                // A null list has already returned false. From here on, an empty list and a
                // non-empty list take different branches.
                if (dto.Elements.Any())
                {
                    var motherCeretraceEntity = CreateCeretraceEntity(harvestYear, dto);

                    // Les éléments peuvent être envoyés au format DTO (provenant du serveur) ou du format interne lors d'une numérisation
                    IEnumerable<CeretraceFormElementEntity> formElements = null;
                    // Only server DTOs are converted here. Any other element type leaves
                    // formElements null and the method returns false without saving.
                    if (dto.Elements is IEnumerable<CeretraceDownFormElementDto> downFormElements)
                        formElements = downFormElements.ToCeretraceFormElementEntities(motherCeretraceEntity.CalnorexId);

                    if (formElements == null)
                        return false;

                    // Création de la cérétrace + créations des éléments du formulaire associés avec en retour les enfants pour alimenter leur parent CalnorexId
                    var (ceretraceEntity, entitiesWithChildId) = await _ceretraceRepository.SaveCeretraceAndFormElements(motherCeretraceEntity, formElements);

                    // Either value being null means the save did not complete, and the items are
                    // not written.
                    if (ceretraceEntity == null || entitiesWithChildId == null)
                        return false;

                    // Items need the element ids assigned by the save above, so they must be
                    // written afterwards.
                    await _ceretraceFormElementItemRepository.SetItemsFromElements(entitiesWithChildId);
                }
                else
                {
                    // With an empty element list, only the ceretrace row is saved, with 1 passed
                    // to CreateCeretraceEntity, and the existing elements are kept.
                    var isSaved = await _ceretraceRepository.SaveCeretraceSynch(CreateCeretraceEntity(harvestYear, dto, 1));

                    if (!isSaved)
                        return false;
                }
            }

            catch (Exception exp)
            {
                // Any exception is logged and reported as false, the same result as a rejected
                // input, so callers cannot tell the two apart.
                _puxLogger.Error(exp);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Sauvegarde la deuxième partie des données d'une cerétrace (armaturation face arrière et formulaire object for each)
        /// </summary>
        /// <param name="harvestYear">Année de la récolte</param>
        /// <param name="ceretraceCalnorexId">Id de la cérétrace (partie 1), pour savoir quelle "génotype" est concernée par la partie 2</param>
        /// <param name="dto">
        /// Données de la partie envoyées par l'API
        /// Si la liste des éléments est nulle, les éléments de la cérétrace existants pour cette partie sont supprimés.
        /// Si la liste des éléments est vide, les éléments existants sont conservés, et Synched passe à 1 (car on suppose que si la
        /// clé de synchro est non nulle, cela veut dire que la partie a déjà été validée).
        /// </param>
        /// <returns>True si la sauvegarde s'est bien passée</returns>
        /// <remarks>L'ordre des opérations de sauvegarde doit être respecté, à cause des clés parent</remarks>
        public async Task<bool> SetCeretraceSecondPart(int harvestYear, long ceretraceCalnorexId, CeretraceDownDto dto)
        {
            try
            {
                // Cas particulier des cérétraces récupérées avec une clé de synchro mais sans données : on passe le flag Synched à 1 s'il ne l'est pas déjà
                if (dto.Elements == null)
                    return false;

                if (dto.Elements.Any())
                {
                    // Printable DTOs mark the object-for-each part, whose elements are stored as
                    // step 3. Any other element type is treated as step 2, so the matching step is
                    // cleared before re-saving.
                    var forObjectForEachPart = dto.Elements is IEnumerable<CeretracePrintableFormElementDto>;

                    // On supprime les données existantes pour cette partie
                    await DeleteCeretraceAndChildren(ceretraceCalnorexId, forObjectForEachPart ? 3 : 2);

                    // On réintègre dans la cerétrace les éléments précédemment stockés en Synched = 0
                    var formElements = (await _ceretraceFormElementRepository.GetItemsAsync(x => x.CeretraceCalnorexId == ceretraceCalnorexId && x.Synched == 0))?.ToList() ??
                                       new List<CeretraceFormElementEntity>();

                    // On ajoute les éléments passés en paramètre
                    if (dto.Elements is IEnumerable<CeretraceDownFormElementDto> downFormElements)
                        formElements.AddRange(downFormElements.ToCeretraceFormElementEntities(ceretraceCalnorexId));
                    else if (dto.Elements is IEnumerable<CeretracePrintableFormElementDto> printableFormElements)
                        formElements.AddRange(printableFormElements.ToCeretraceFormElementEntities(ceretraceCalnorexId));

                    // Création des nouveaux éléments du formulaire associés avec en retour les enfants pour alimenter leur parent CalnorexId
                    var (ceretraceEntity, entitiesWithChildId) = await _ceretraceRepository.SaveCeretraceAndFormElements(null, formElements);

                    // Here no ceretrace entity is passed to the save, so only the form elements
                    // are written. A null result stops the save before the items and associations.
                    if (ceretraceEntity == null || entitiesWithChildId == null)
                        return false;

                    // The saved item entities are kept because the child associations below must
                    // be linked to them.
                    var childEntities = await _ceretraceFormElementItemRepository.SetItemsFromElements(entitiesWithChildId);

                    // Ajout des informations "object for each"
                    if (forObjectForEachPart)
                    {
                        // This cast only runs when forObjectForEachPart is true, so the elements
                        // are known to be printable DTOs.
                        var childAssociations = (dto.Elements as IEnumerable<CeretracePrintableFormElementDto>).ToCeretraceFormChildAssociationEntities();

                        // Associations are saved last, since they reference the items saved just
                        // above.
                        await _ceretraceFormChildAssociationRepository.SaveCeretraceFormChildAssociationsEntities(childEntities, childAssociations);
                    }
                }
                else
                {
                    // Same as the first part, with 2 passed to CreateCeretraceEntity. No elements
                    // of any step are deleted in this branch.
                    var isCeretraceSaved = await _ceretraceRepository.SaveCeretraceSynch(CreateCeretraceEntity(harvestYear, dto, 2));

                    if (!isCeretraceSaved)
                        return false;
                }
            }

            catch (Exception exp)
            {
                // Same handling as the first part. A failure after the delete step leaves that
                // step's old data removed.
                _puxLogger.Error(exp);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Suppression d'une cérétrace depuis son CalnorexId et d'une partie des éléments qui lui sont associés.
        /// </summary>
        /// <param name="ceretraceCalnorexId">Id Calnorex de la cérétrace à supprimer</param>
        /// <param name="stepNumber">Le numéro de la partie pour laquelle on supprime les éléments</param>
        private async Task DeleteCeretraceAndChildren(long ceretraceCalnorexId, int stepNumber)
        {
            // Each stage runs only when the previous delete succeeded. If the elements delete
            // fails, their items and associations are left in place.
            var isDeleted = true;
            var isItemsDeleted = true;
            var isAssociationDeleted = true;

            // Only elements of the requested step are fetched, so the other steps of the same
            // ceretrace stay untouched.
            var elements = await _ceretraceFormElementRepository.GetItemsAsync(x => x.CeretraceCalnorexId == ceretraceCalnorexId && x.StepNumber == stepNumber);

            // On supprime les éléments de la cérétrace
            if (elements?.Any() == true)
            {
                isDeleted = await _ceretraceFormElementRepository.DeleteItemsAsync(elements);
                _puxLogger.Info(!isDeleted ? $"Cérétrace {ceretraceCalnorexId} (propriétés) non supprimée" : $"Cérétrace {ceretraceCalnorexId} (propriétés) supprimées : {elements?.Count()}");

                if (isDeleted)
                {
                    // Items are looked up from the element list already held in memory, after
                    // those elements were deleted. That is why the elements are read into a
                    // variable before the delete.
                    var items = await _ceretraceFormElementItemRepository.GetItemsFromElements(elements);
                    if (items?.Any() == true)
                    {
                        isItemsDeleted = await _ceretraceFormElementItemRepository.DeleteItemsAsync(items);
                        _puxLogger.Info(!isItemsDeleted ? $"Cérétrace {ceretraceCalnorexId} (items de propriétés) non supprimé" : $"Cérétrace {ceretraceCalnorexId} (items de propriétés) supprimés : {items?.Distinct()?.Count()}");

                        if (isItemsDeleted)
                        {
                            // Associations are found from the in-memory item list in the same way,
                            // after the items themselves were deleted.
                            var associations = await _ceretraceFormChildAssociationRepository.GetChildAssociationsFromItems(items);

                            if (associations?.Any() == true)
                            {
                                isAssociationDeleted = await _ceretraceFormChildAssociationRepository.DeleteItemsAsync(associations);
                                _puxLogger.Info(!isAssociationDeleted ? $"Cérétrace {ceretraceCalnorexId} (associations) non supprimée" : $"Cérétrace {ceretraceCalnorexId} (associations) supprimées : {associations?.Distinct()?.Count()}");
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Suppression des cérétraces existantes avec les mêmes données, afin de limiter les doublons.
        /// </summary>
        /// <param name="ceretrace">La cérétrace sur laquelle il faut rechercher des doublons</param>
        /// <param name="newCeretraceId">Id de la nouvelle cérétrace pour ne pas risquer de supprimer la cérétrace que l'on vient de sauvegarder</param>
        /// <remarks>Values comparaison is made on create date, and not edition date to avoid returning ceretrace scanned before</remarks>
        private async Task DeleteOldCeretraceAndChildrenWithSameValues(CeretraceWrapper ceretrace, long newCeretraceId)
        {
            var isDeleted = true;
            var isItemsDeleted = true;
            var isAssociationDeleted = true;

            var existingCeretraces = await _ceretraceRepository.GetItemsAsync(x => x.SynchedDate != null && x.HarvestYear == ceretrace.HarvestYear);

            // All form elements of every ceretrace are loaded once and then filtered in memory for
            // each candidate.
            var existingElements = await _ceretraceFormElementRepository.GetItemsAsync();

            // Each synched ceretrace of the same harvest year is paired with its step 1 elements
            // only. Duplicates are therefore judged on the first part alone, whatever the later
            // steps hold.
            var previous = existingCeretraces?.Select(x => (ceretrace: x, elements: existingElements?.Where(element => element.StepNumber == 1 && element.CeretraceCalnorexId == x.CalnorexId)));
            if (previous?.Any(x => x.elements.IsSameCeretraceValues(ceretrace.Elements)) != true)
                return;

            // The new ceretrace is excluded so the one just saved is never deleted. The CreatedAt
            // ordering only sets the order in which the duplicates are removed.
            var previousIds = previous.Where(x => x.elements.IsSameCeretraceValues(ceretrace.Elements))
                                       .OrderByDescending(x => x.ceretrace.CreatedAt)
                                       .Where(x => x.ceretrace.CalnorexId != newCeretraceId)
                                       .Select(x => x.ceretrace);

            // The query is lazy. Its filters run as the loop enumerates, and existingElements is
            // read in memory, so deletions made inside the loop do not change which ceretraces
            // match.
            foreach (var previousCeretrace in previousIds)
            {
                var ceretraceCalnorexId = previousCeretrace.CalnorexId;

                // On supprime les données existantes liées à la vieille cérétrace
                var isCeretraceDeleted = await _ceretraceRepository.DeleteItemAsync(previousCeretrace);
                _puxLogger.Info(isCeretraceDeleted ? $"Cérétrace {ceretraceCalnorexId} supprimé" : $"Cérétrace {ceretraceCalnorexId} non supprimé");

                // Unlike DeleteCeretraceAndChildren, every step's elements of the old ceretrace
                // are removed here, not only one step.
                var formElements = await _ceretraceFormElementRepository.GetItemsAsync(x => x.CeretraceCalnorexId == ceretraceCalnorexId);

                // On supprime les éléments de la cérétrace
                if (formElements?.Any() == true)
                {
                    isDeleted = await _ceretraceFormElementRepository.DeleteItemsAsync(formElements);
                    _puxLogger.Info(!isDeleted ? $"Cérétrace {ceretraceCalnorexId} (propriétés) non supprimée" : $"Cérétrace {ceretraceCalnorexId} (propriétés) supprimées : {formElements?.Count()}");

                    if (isDeleted)
                    {
                        // On récupère les items associés aux éléments avant de les supprimer, car après cela sera impossible à cause des FK
                        var items = await _ceretraceFormElementItemRepository.GetItemsFromElements(formElements);

                        // Suppression des items associés aux éléments supprimés
                        if (items?.Any() == true)
                        {
                            isItemsDeleted = await _ceretraceFormElementItemRepository.DeleteItemsAsync(items);
                            _puxLogger.Info(!isItemsDeleted
                                                ? $"Cérétrace {ceretraceCalnorexId} (items de propriétés) non supprimé"
                                                : $"Cérétrace {ceretraceCalnorexId} (items de propriétés) supprimés : {items?.Distinct()?.Count()}");
                        }
                    }
                }
            }
        }
    }
}
