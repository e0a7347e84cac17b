/*
 * Notification keyed by a long, for one user, with a type string, an optional harvest year and a
 * receipt time.
 */
using System;
using PageUpX.Core.Entities;

namespace Calnorex.Dorvenia.Model.Entities.Interfaces
{
    public interface INotificationEntity : IPuxEntity, IPuxEntity<long>
    {
        long UserId { get; set; }
        string Type { get; set; }
        int? HarvestYear { get; set; }
        DateTime ReceivedAt { get; set; }
    }
}
