/*
 * Offer group with a string CalnorexId that embeds its items as CultureOfferItemDownDto values.
 * ICultureOfferItemEntity points the other way through its string GroupId, so the link exists in
 * both directions.
 */
using System.Collections.Generic;
using Calnorex.Dorvenia.Model.DTOs.Down;
using PageUpX.Core.Entities;

namespace Calnorex.Dorvenia.Model.Entities.Interfaces
{
    public interface ICultureOfferGroupEntity : IBaseEntity<string>, IPuxEntity<string>
    {
        string Title { get; set; }
        string Description { get; set; }
        long TypeId { get; set; }
        int Position { get; set; }
        bool ToDelete { get; set; }
        bool IsCollapsed { get; set; }
        int HarvestYear { get; set; }
        IEnumerable<CultureOfferItemDownDto> Items { get; set; }
        string OfferId { get; set; }
    }
}
