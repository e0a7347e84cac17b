using Calnorex.Dorvenia.Commons.Enums;
using Calnorex.Dorvenia.Model.Entities.Interfaces;
using SQLite;
using System;

namespace Calnorex.Dorvenia.Model.Entities
{
    /// <summary>
    /// Represents the synchronization request stack entity.
    /// </summary>
    /// <seealso cref="IDataTransferStackItemEntity" />
    public class DataTransferStackItemEntity : IDataTransferStackItemEntity
    {
        /// <summary>
        /// The current <see cref="State" />.
        /// </summary> 
        public DataSyncState State { get; set; } = DataSyncState.AwaitingForSynchronization;

        /// <summary>
        /// The current <see cref="Priority" />.
        /// </summary>
        public DataSyncRequestPriority Priority { get; set; } = DataSyncRequestPriority.Normal;

        /// <summary>
        /// Initializes a new instance of the <see cref="DataTransferStackItemEntity"/> class.
        /// </summary>
        public DataTransferStackItemEntity() { }

        /// <summary>
        /// Initializes a new instance of the <see cref="DataTransferStackItemEntity"/> class.
        /// </summary>
        /// <param name="dataTransferStackItem">The <see cref="IDataTransferStackItemEntity"/> item.</param>
        public DataTransferStackItemEntity(IDataTransferStackItemEntity dataTransferStackItem)
        : this(dataTransferStackItem.Id, dataTransferStackItem.State, dataTransferStackItem.StackedDate, dataTransferStackItem.SynchedDate
            , dataTransferStackItem.ErrorCount, dataTransferStackItem.Content, dataTransferStackItem.Priority, dataTransferStackItem.Route
            , dataTransferStackItem.ContentType, dataTransferStackItem.HttpMethod, dataTransferStackItem.Alias
            , dataTransferStackItem.NeedToSyncParcelle
            )
        {
            NotificationSuccess = dataTransferStackItem.NotificationSuccess;
            NotificationFail = dataTransferStackItem.NotificationFail;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DataTransferStackItemEntity"/> class.
        /// </summary>
        /// <param name="id">the new identifier.</param>
        /// <param name="state">The <see cref="DataSyncState" />.</param> 
        /// <param name="stackedDate">The stacked <see cref="DateTime" /> value.</param>
        /// <param name="synchedDate">The synched <see cref="DateTime" /> value.</param>
        /// <param name="errorCount">The <see cref="ErrorCount" /> value.</param>
        /// <param name="content">The <see cref="Content" /> value.</param>
        /// <param name="priority">The <see cref="DataSyncRequestPriority" />.</param>
        /// <param name="route">The <see cref="Uri" /> value.</param>
        /// <param name="contentType">The <see cref="DataSyncContentType" />.</param>
        /// <param name="httpMethod">The <see cref="DataSyncHttpMethod" />.</param>
        /// <param name="alias">The <see cref="Alias" /> value.</param>
        public DataTransferStackItemEntity(long id, DataSyncState state, DateTime? stackedDate, DateTime? synchedDate, int errorCount, string content
            , DataSyncRequestPriority priority, string route, DataSyncContentType contentType, DataSyncHttpMethod httpMethod, string alias
            , bool needToSyncParcelle = false)
        {
            // Copies every field, including the key, so saving the copy replaces the existing row
            // with the same Id.
            Id = id;
            State = state;
            StackedDate = stackedDate;
            SynchedDate = synchedDate;
            ErrorCount = errorCount;
            Content = content;
            Priority = priority;
            Route = route;
            ContentType = contentType;
            HttpMethod = httpMethod;
            Alias = alias;
            NeedToSyncParcelle = needToSyncParcelle;
        }

        /// <summary>
        /// Builds a new queued request: awaiting synchronization, high priority, JSON content, zero
        /// errors and stamped with local time. Id stays 0 so the auto-increment key is assigned on
        /// insert.
        /// </summary>
        public DataTransferStackItemEntity(DataSyncHttpMethod httpMethod, string route, string content
            , string alias, string notificationSuccess, string notificationFail, bool needToSyncParcelle = false)
        {
            State = DataSyncState.AwaitingForSynchronization;
            StackedDate = DateTime.Now;
            SynchedDate = null;
            ErrorCount = 0;
            Content = content;
            Priority = DataSyncRequestPriority.High;
            Route = route;
            ContentType = DataSyncContentType.Json;
            HttpMethod = httpMethod;
            Alias = alias;
            NotificationSuccess = notificationSuccess;
            NotificationFail = notificationFail;
            NeedToSyncParcelle = needToSyncParcelle;
        }

        /// <summary>
        /// The current <see cref="PrimaryKeyAttribute" />.
        /// </summary>
        [PrimaryKey, AutoIncrement]
        public long Id { get; set; }

        /// <summary>
        /// The stacked date as a <see cref="DateTime" /> value.
        /// </summary>
        public DateTime? StackedDate { get; set; }

        /// <summary>
        /// The synched at date  as a <see cref="DateTime" /> value.
        /// </summary>
        /// <value>
        /// The synched date.
        /// </value>
        public DateTime? SynchedDate { get; set; }

        /// <summary>
        /// The error count.
        /// </summary>
        public int ErrorCount { get; set; }

        /// <summary>
        /// The current HTTP request content.
        /// </summary>
        public string Content { get; set; }

        /// <summary>
        /// The current HTTP request route.
        /// </summary>
        public string Route { get; set; }

        /// <summary>
        /// The current <see cref="DataSyncContentType" />.
        /// </summary>
        public DataSyncContentType ContentType { get; set; }

        /// <summary>
        /// The current <see cref="DataSyncHttpMethod" />.
        /// </summary>
        public DataSyncHttpMethod HttpMethod { get; set; }

        /// <summary>
        /// The current alias.
        /// </summary>
        public string Alias { get; set; }

        /// <summary>
        /// The current success push message.
        /// </summary>
        public string NotificationSuccess { get; set; }

        /// <summary>
        /// The current error push message.
        /// </summary>
        public string NotificationFail { get; set; }

        /// <summary>
        /// Need to synchronize parcelle db
        /// </summary>
        /// <value>
        /// The need to synch parcelle.
        /// </value>
        public bool NeedToSyncParcelle { get; set; }
    }
}
