/*
 * Applies downloaded sync payloads to local storage for two kinds of deliveries and for margins.
 * Each method optionally clears existing data, converts incoming records to entities and writes
 * them through a repository, and the delivery methods then purge obsolete rows. Exceptions are
 * caught and logged, and the caller gets false instead of an exception.
 */
using Calnorex.Dorvenia.Model.DTOs.Down;
using Calnorex.Dorvenia.Model.Entities;
using Calnorex.Dorvenia.Services.Interfaces;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace Calnorex.Dorvenia.Services
{
    public partial class DatabaseService : IDatabaseService
    {
        #region Synchronisation

        #region Sync Down

        public async Task<bool> SetDeliveriesTC(DeliveriesDownDto dto)
        {
            try
            {
                if (dto == null) return false;

                // Truncation happens before insertion, so a full refresh replaces the stored rows
                // instead of merging with them.
                if (dto.DeleteAll) await TruncateDeliveriesTC();

                if (dto.Deliveries != null && dto.Deliveries.Any())
                {
                    // Header labels and per-delivery labels are flattened into semicolon-separated
                    // strings, so ["A","B"] becomes "A;B", and null or empty lists become an empty
                    // string. A missing UpdatedAt becomes the default DateTime.
                    var items = dto.Deliveries.Select(x => new DeliveryTCEntity(x, dto.UpdatedAt.GetValueOrDefault(),
                                                                                dto.LibelleEnteteObsQualite != null && dto.LibelleEnteteObsQualite.Any() ? string.Join(";", dto.LibelleEnteteObsQualite) : string.Empty,
                                                                                x.LibelleObsQualiteList != null && x.LibelleObsQualiteList.Any() ? string.Join(";", x.LibelleObsQualiteList) : string.Empty));

                    var success = await _tcDeliveryRepository.InsertOrReplaceItemsAsync(items);

                    if (!success) return false;

                    var remanentItems = await _tcDeliveryRepository.GetItemsAsync();

                    _puxLogger.Info($"Livraisons TC insérées ou mises à jour : {dto.Deliveries.Count()}");

                    items = null;
                    remanentItems = null;
                }

                // The TC obsolete purge runs even when the payload held no deliveries, unlike the
                // Agri path.
                if (!await DeleteObsoleteDeliveriesTC()) return false;

                return true;
            }
            catch (Exception ex)
            {
                _puxLogger.Error(null, ex);
            }

            // This line is reached only after a caught exception, because every other path returns
            // inside the try block.
            return false;
        }

        public async Task<bool> SetDeliveriesAgri(DeliveriesDownDto dto)
        {
            try
            {
                if (dto == null) return false;

                if (dto.DeleteAll) await TruncateDeliveriesAgri();

                if (dto.Deliveries != null && dto.Deliveries.Any())
                {
                    var items = dto.Deliveries.Select(x => new DeliveryAgriEntity(x, dto.UpdatedAt.GetValueOrDefault(),
                                                                                  dto.LibelleEnteteObsQualite != null && dto.LibelleEnteteObsQualite.Any() ? string.Join(";", dto.LibelleEnteteObsQualite) : string.Empty,
                                                                                  x.LibelleObsQualiteList != null && x.LibelleObsQualiteList.Any() ? string.Join(";", x.LibelleObsQualiteList) : string.Empty));

                    var success = await _agriDeliveryRepository.InsertOrReplaceItemsAsync(items);

                    if (!success) return false;

                    _puxLogger.Info($"Livraisons Agri insérées ou mises à jour : {items.Count()}");

                    // Here the obsolete purge runs only when deliveries were present. An empty or
                    // null list skips it and the method returns true.
                    if (!await DeleteObsoleteDeliveriesAgri()) return false;

                    items = null;
                }
            }
            catch (Exception ex)
            {
                _puxLogger.Error(null, ex);
                return false;
            }

            // A null dto returns false, but a dto with no deliveries reaches this line and counts
            // as success.
            return true;
        }

        #region Marges

        public async Task<bool> SetMarges(MargeDownDto dto)
        {
            try
            {
                var deleteAll = dto?.DeleteAll ?? false;

                if (deleteAll)
                {
                    var marges = await _margeRepository.GetItemsAsync();

                    // The drop only goes ahead when the table actually holds rows, so an empty
                    // table is not dropped and recreated.
                    deleteAll = marges?.Any() ?? false;

                    marges = null;
                }

                if (deleteAll)
                {
                    // recreate: true leaves an empty table ready for the insert below. A failed
                    // drop is only logged and does not stop the method.
                    var success = await _margeRepository.DropAsync(recreate: true);

                    _puxLogger.Info(success ? "Marges supprimées" : "Données non supprimées");
                }

                // A null dto, or a null or empty Marges list, skips insertion and the method
                // reports success.
                if ((dto?.Marges?.Any()).GetValueOrDefault())
                {
                    var success = await _margeRepository.InsertItemsAsync(dto.Marges.Select(x => new MargeEntity(x)));

                    return success;
                }

                return true;
            }
            catch (Exception ex)
            {
                _puxLogger.Error(null, ex);
                return false;
            }
        }

        #endregion

        #endregion

        #endregion
    }
}
