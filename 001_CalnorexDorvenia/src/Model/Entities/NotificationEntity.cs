/*
 * Stores one received notification for a user as its own SQLite row, keyed by an auto-incremented
 * Id rather than a base entity key.
 */
using Calnorex.Dorvenia.Model.Entities.Interfaces;
using SQLite;
using System;

namespace Calnorex.Dorvenia.Model.Entities
{
    public class NotificationEntity : INotificationEntity
    {
        #region Constructors

        public NotificationEntity(long userId, string type, int? harvestYear, DateTime receivedAt)
        {
            UserId = userId;
            Type = type;
            HarvestYear = harvestYear;
            ReceivedAt = receivedAt;
        }

        public NotificationEntity()
        {
        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// sqlite-net assigns this on insert, so the parameterized constructor leaves it at 0 until
        /// the row is saved.
        /// </summary>
        [PrimaryKey, AutoIncrement] public long Id { get; set; }

        public long UserId { get; set; }

        public string Type { get; set; }

        public int? HarvestYear { get; set; }

        public DateTime ReceivedAt { get; set; }
        #endregion Properties
    }
}
