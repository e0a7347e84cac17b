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
        /// Sauvegarde la première partie des données d'une cérétrace : crée la cérétrace sous un nouvel identifiant, puis
        /// remplace ses propriétés de la partie 1.
        /// </summary>
        /// <param name="harvestYear">Année de la récolte</param>
        /// <param name="dto">
        /// Données de la partie renvoyées par l'API.
        /// Si la liste des propriétés est nulle ou vide, rien n'est écrit et la méthode renvoie true.
        /// </param>
        /// <returns>True si la sauvegarde s'est bien passée</returns>
        public async Task<bool> SetCeretraceFirstPart(int harvestYear, CeretraceDownDto dto)
        {
            try
            {
                // Part 1 tags the properties written here; SetCeretraceSecondPart uses part 2 on
                // the same form, so each call replaces only its own part's answers.
                var part = 1;

                if (dto?.Properties?.Any() ?? false)
                {
                    // A fresh local identifier is taken on every call (see GetAvailableBLCalnorexId).
                    var ceretraceCalnorexId = await _ceretraceRepository.GetAvailableBLCalnorexId();
                    // The form row must exist before its properties are written under
                    // ceretraceCalnorexId.
                    var result = await _ceretraceRepository.InsertOrReplaceItemAsync(new CeretraceEntity(ceretraceCalnorexId, harvestYear, dto));

                    // The insert result is only logged; the properties are replaced even when the
                    // form row was not stored.
                    _puxLogger.Info(result ? $"Cérétrace insérée ou mise à jour (id:{ceretraceCalnorexId})" : "Cérétrace non insérée");

                    // Suppression des réponses existantes
                    await DeleteCeretraceAndChildren(ceretraceCalnorexId, part);

                    return await SetCeretraceProperties(dto, part, ceretraceCalnorexId, harvestYear);
                }

                // Nothing to store counts as success.
                return true;
            }
            catch (Exception exp)
            {
                // Any exception is logged and reported as false.
                _puxLogger.Error(null, exp);
                return false;
            }
        }

        /// <summary>
        /// Sauvegarde la deuxième partie des données d'une cérétrace déjà créée par la première partie.
        /// </summary>
        /// <param name="harvestYear">Année de la récolte</param>
        /// <param name="ceretraceCalnorexId">Id de la cérétrace (partie 1), pour savoir quelle cérétrace est concernée par la partie 2</param>
        /// <param name="dto">
        /// Données de la partie envoyées par l'API.
        /// Si la liste des propriétés est nulle ou vide, les réponses existantes sont conservées et la méthode renvoie true.
        /// </param>
        /// <returns>True si la sauvegarde s'est bien passée</returns>
        /// <remarks>L'ordre des opérations de sauvegarde doit être respecté, à cause des clés parent</remarks>
        public async Task<bool> SetCeretraceSecondPart(int harvestYear, long ceretraceCalnorexId, CeretraceDownDto dto)
        {
            try
            {
                // Part 2 replaces only second-part answers, leaving those of part 1 in place.
                var part = 2;

                if (dto?.Properties?.Any() ?? false)
                {
                    // On supprime les données existantes pour cette partie
                    await DeleteCeretraceAndChildren(ceretraceCalnorexId, part);

                    return await SetCeretraceProperties(dto, part, ceretraceCalnorexId, harvestYear);
                }

                return true;
            }
            catch (Exception exp)
            {
                // Same handling as the first part. A failure after the delete step leaves that
                // step's old data removed.
                _puxLogger.Error(null, exp);
                return false;
            }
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
            if (previous?.Any(x => CeretraceHelper.IsSameCeretraceValues(x.elements, ceretrace.Elements)) != true)
                return;

            // The new ceretrace is excluded so the one just saved is never deleted. The CreatedAt
            // ordering only sets the order in which the duplicates are removed.
            var previousIds = previous.Where(x => CeretraceHelper.IsSameCeretraceValues(x.elements, ceretrace.Elements))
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
