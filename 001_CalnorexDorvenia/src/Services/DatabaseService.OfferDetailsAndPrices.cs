/*
 * Reads and writes the locally stored offer details, offer prices, form elements, margins and
 * price sheets through repository fields shared by the partial DatabaseService. Offer details are
 * assembled by loading the unexpired detail row, its prices and its form elements, then turning
 * each element into a FormViewWrapper whose view and picker flags come from the current user's
 * offer-property references. Price sheets arrive as groups and are flattened into PricesEntity
 * rows, optionally after the price table is truncated. The public methods catch exceptions, log
 * them and return null or false instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Calnorex.Dorvenia.Commons.Enums;
using Calnorex.Dorvenia.Helpers.Interfaces;
using Calnorex.Dorvenia.Model.DTOs.Down;
using Calnorex.Dorvenia.Model.DTOs.Up;
using Calnorex.Dorvenia.Model.Entities;
using Calnorex.Dorvenia.Model.EntityWrappers;
using Calnorex.Dorvenia.Repositories.Interfaces;
using Calnorex.Dorvenia.Services.Interfaces;
using Calnorex.Dorvenia.Views.CustomViews.FormViews;
using PageUpX.Core.Log;
using PageUpX.DataAccess;

namespace Calnorex.Dorvenia.Services
{
    public partial class DatabaseService : IDatabaseService
    {
        /// <summary>
        /// Removes the prices, form elements and form element items attached to an offer. When the
        /// offer has no detail rows, nothing further is queried and the result is true.
        /// </summary>
        private async Task<bool> DeleteExistingPriceAndFormElements(long offerId)
        {
            var isDeleted = true;
            var isFormElementDeleted = true;
            var isFormElementItemsDeleted = true;

            //Si tel id d'offre -> offre existe en base -> on récupère les prix actuels
            var details = await _offerDetailsRepository.GetItemsAsync(x => x.CalnorexId == offerId);
            if (details?.Any() == true)
            {
                // Every detail here already has a CalnorexId equal to offerId, so this matches the
                // prices whose parent offer is this offer.
                var existingPrices = await _offerPriceRepository.GetItemsAsync(x =>
                    details.Select(y => y.CalnorexId).Contains(x.CalnorexParentOfferId));
                if (existingPrices?.Any() == true)
                {
                    _puxLogger.Info(
                        $"Détails offre (prix) : suppression des prix existants pour cette offre id {offerId} ({existingPrices.Count()})");
                    isDeleted = await _offerPriceRepository.DeleteItemsAsync(existingPrices);
                }


                //Si tel id d'offre -> offre existe en base ->les éléments de framulaire actuels
                var existingFormElements = await _formElementRepository.GetItemsAsync(x =>
                    details.Select(y => y.CalnorexId).Contains(x.OfferCalnorexId));
                if (existingFormElements?.Any() == true)
                {
                    _puxLogger.Info(
                        $"Détails offre (éléments de formulaire) : suppression des éléments de formulaire pour cette offre id {offerId}  ({existingFormElements.Count()})");
                    isFormElementDeleted = await _formElementRepository.DeleteItemsAsync(existingFormElements);

                    // The item lookup uses ids from the form element list already held in memory,
                    // so deleting the elements just before does not empty this query.
                    var existingFormElementsItems = await _formElementItemRepository.GetItemsAsync(x =>
                        existingFormElements.Select(el => el.Id).Contains(x.ParentId));

                    if (existingFormElementsItems?.Any() == true)
                    {
                        _puxLogger.Info(
                            $"Détails offre (items d'éléments de formulaire) : suppression des items d'éléments de formulaire pour cette offre id {offerId}  ({existingFormElementsItems.Count()})");
                        isFormElementItemsDeleted =
                            await _formElementItemRepository.DeleteItemsAsync(existingFormElementsItems);
                    }
                }
            }

            // Each flag stays true when its category had nothing to delete, so only a failed
            // repository delete yields false.
            return isDeleted && isFormElementDeleted && isFormElementItemsDeleted;
        }

        /// <summary>
        /// Builds the wrapper from the first detail row for the offer whose expiration date is
        /// still in the future, its prices sorted by Position, and its form elements converted and
        /// sorted by Position. Any exception is logged and null is returned.
        /// </summary>
        public async Task<OfferDetailsWrapper> GetOfferDetails(long offerId)
        {
            try
            {
                var details = (await _offerDetailsRepository.GetItemsAsync(x =>
                    x.CalnorexId == offerId && x.ExpirationDate > DateTime.Now))?.FirstOrDefault();
                var prices = await _offerPriceRepository.GetItemsAsync(x => x.CalnorexParentOfferId == offerId);
                var formElements =
                    await _formElementRepository.GetItemsAsync(x => x.OfferCalnorexId == details.CalnorexId);
                // All items are loaded once and then filtered per element in GetFormElementItems,
                // rather than queried separately for each element.
                var formElementsItems = await _formElementItemRepository.GetItemsAsync();
                // Reference rows of the offer-property type for the current user give each form
                // element's type short name, matched through TypeId.
                var formTypes =
                    await _referenceRepository.GetItemsAsync(x => x.Type == ReferenceType.OffreProperty && x.UserId == _preferencesHelper.UserId);
                var liste = new OfferDetailsWrapper(details,
                    prices?.OrderBy(x => x.Position).Select(x => new OfferPriceWrapper(x)), formElements?.Select(x => GetFormElements(x, formElementsItems, formTypes)).OrderBy(x=>x.Position));
                return liste;
            }
            catch (Exception e)
            {
                _puxLogger.Error(null, e);
                return null;
            }
        }

        /// <summary>
        /// Looks up the element's type reference by TypeId and passes its short name to the view
        /// and picker helpers and to ValueType. When no reference matches, each of them receives
        /// null.
        /// </summary>
        private FormViewWrapper GetFormElements(OfferFormElementEntity element,
            IEnumerable<OfferFormElementItemEntity> formElementsItems, IEnumerable<ReferenceEntity> formTypes)
        {
      
            var viewWrapper = new FormViewWrapper(element)
            {
                CustomView = GetView(formTypes.FirstOrDefault(y => y.ReferenceId == element.TypeId)?.ShortName),
                IsMultiSelectionPicker = IsMultipleSelectionPicker(formTypes.FirstOrDefault(y => y.ReferenceId == element.TypeId)?.ShortName),
                IsSearchablePicker = IsSearchablePicker(formTypes.FirstOrDefault(y => y.ReferenceId == element.TypeId)?.ShortName),
                IsSearchableByApi = IsSearchableByApiPicker(formTypes.FirstOrDefault(y => y.ReferenceId == element.TypeId)?.ShortName),
                Items = GetFormElementItems(element, formElementsItems),
                ValueType = formTypes.FirstOrDefault(y => y.ReferenceId == element.TypeId)?.ShortName,
            };
            // Items already marked as selected are pushed into the picker so that the view starts
            // with them selected. Views of other kinds are left untouched.
            if (viewWrapper.CustomView is PickerView && viewWrapper.Items?.Any(w => w.IsSelected) == true)
                ((PickerView) viewWrapper.CustomView).SelectedItems =
                    new ObservableCollection<FormViewItemWrapper>(viewWrapper.Items.Where(w => w.IsSelected));
            return viewWrapper;
        }


        /// <summary>
        /// Keeps only the items whose ParentId equals this element's Id, in Position order, and
        /// wraps each one together with its parent element.
        /// </summary>
        private ObservableCollection<FormViewItemWrapper> GetFormElementItems(OfferFormElementEntity element,
            IEnumerable<OfferFormElementItemEntity> formElementsItems)
        {
            return new ObservableCollection<FormViewItemWrapper>(formElementsItems
                .Where(item => item.ParentId == element.Id).OrderBy(item => item.Position)
                .Select(item => new FormViewItemWrapper(element, item)));
        }

        /// <summary>
        /// Margins are filtered to the current user's id. A failure is logged and null is returned.
        /// </summary>
        public async Task<IEnumerable<MargeEntity>> GetMarges()
        {
            try
            {
                return await _margeRepository.GetItemsAsync(x => x.UserId == _preferencesHelper.UserId);
            }
            catch (Exception e)
            {
                _puxLogger.Error(null, e);
                return null;
            }
        }

        /// <summary>
        /// Returns the latest UpdatedAt across all stored price rows, or null when the table is
        /// empty or the read fails.
        /// </summary>
        public async Task<DateTime?> GetPricesLastUpdateDate()
        {
            try
            {
                var entities = await _pricesRepository.GetItemsAsync();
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

        /// <summary>
        /// Returns false for a null dto, a failed truncate, a failed insert or an exception. A dto
        /// with no priced groups still returns true after any requested truncate.
        /// </summary>
        public async Task<bool> SetPrices(PricesDownDto dto)
        {
            try
            {
                if (dto == null) return false;

                // Truncation runs before any insert, so a failed truncate stops the method before
                // new rows are written.
                if (dto.DeleteAll)
                    if (!await TruncatePrices())
                        return false;
                
                if (dto.Groups?.Any(x => x.Prices?.Any()==true) == true)
                {
                    // Groups are ordered by GroupPosition and each group's prices by Position, so
                    // groups at positions 2 and 1 emit the rows of group 1 first. Every row
                    // repeats the dto alert and its group's name, position and harvest year. The
                    // last argument is true only for the item that is the final element of the
                    // group's Prices collection.
                    var items = dto.Groups.Where(x => x.Prices?.Any() == true)
                        .OrderBy(x => x.GroupPosition).SelectMany(
                            x =>
                                x.Prices.OrderBy(item => item.Position).Select(item => new PricesEntity(dto.Alert, x.GroupName,
                                    x.GroupPosition, x.HarvestYear, item.FirstLabel, item.SecondLabel,
                                    item.PriceLabel, item.Variation, item.Position, x.Prices.Last()==item)));


                    if (!await _pricesRepository.InsertOrReplaceItemsAsync(items)) return false;
                        // The count is logged only after the repository reports a successful
                        // write.
                        _puxLogger.Info($"Feuilles de prix insérées ou mises à jour : {items.Count()}");
                }

                return true;
            }
            catch (Exception e)
            {
                _puxLogger.Error(null, e);
                return false;
            }
        }

        /// <summary>
        /// Returns every stored price row without filtering, or null after logging a failure.
        /// </summary>
        public async Task<IEnumerable<PricesEntity>> GetPrices()
        {
            try
            {
                var entities = await _pricesRepository.GetItemsAsync();
                return entities;
            }
            catch (Exception e)
            {
                _puxLogger.Error(null, e);
                return null;
            }
        }
    }
}
