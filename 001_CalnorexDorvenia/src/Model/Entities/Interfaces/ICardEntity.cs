/*
 * Card keyed by a long CalnorexId. The card type appears twice, as TypeId and as the CardTypeEnum
 * Type, and nothing here keeps the two in step. ImageId and HarvestYear are nullable.
 */
using System;
using Calnorex.Dorvenia.Commons.Enums;
using PageUpX.Core.Entities;

namespace Calnorex.Dorvenia.Model.Entities.Interfaces
{
    public interface ICardEntity : IBaseEntity<long>, IPuxEntity<string>
    {
        long? ImageId { get; set; }
        string Title { get; set; }
        long TypeId { get; set; }
        CardTypeEnum Type { get; set; }
        string Description { get; set; }
        int Position { get; set; }
        DateTime ExpirationDate { get; set; }
        DateTime Date { get; set; }
        string Link { get; set; }
        bool ToDelete { get; set; }
        int? HarvestYear { get; set; }
    }
}
