/*
 * Stacked request record whose Route, Alias, HttpMethod and Content match the parameters of
 * IDataConnectionHelper's send calls. State, Priority, ErrorCount and the nullable stacked and
 * synched dates hold the item's progress. NotificationSuccess and NotificationFail hold a text for
 * each outcome.
 */
using System;
using Calnorex.Dorvenia.Commons.Enums;
using PageUpX.Core.Entities;

namespace Calnorex.Dorvenia.Model.Entities.Interfaces
{
    public interface IDataTransferStackItemEntity : IPuxEntity, IPuxEntity<long>
    {
        DataSyncState State { get; set; }
        DateTime? StackedDate { get; set; }
        DateTime? SynchedDate { get; set; }
        int ErrorCount { get; set; }
        string Content { get; set; }
        DataSyncRequestPriority Priority { get; set; }
        string Route { get; set; }
        DataSyncContentType ContentType { get; set; }
        DataSyncHttpMethod HttpMethod { get; set; }
        string Alias { get; set; }
        string NotificationSuccess { get; set; }
        string NotificationFail { get; set; }
        bool NeedToSyncParcelle { get; set; }
    }
}
