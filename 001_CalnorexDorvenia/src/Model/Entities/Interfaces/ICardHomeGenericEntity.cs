/*
 * Each text on a home card, title and subtitle alike, comes with its own colour string. Unlike the
 * other entity interfaces here, it extends neither IPuxEntity nor IBaseEntity, so it has no Id or
 * CalnorexId. HarvestYear and CultureId are nullable.
 */
using Calnorex.Dorvenia.Commons.Enums;
using PageUpX.Core.Entities;
using System;

namespace Calnorex.Dorvenia.Model.Entities.Interfaces
{
    /// <summary>
    /// Generic interface for Home page cards.
    /// </summary>
    public interface ICardHomeGenericEntity
    {
        string Title { get; set; }
        string TitleColor { get; set; }
        string TitleValue { get; set; }
        string TitleValueColor { get; set; }
        string SubTitle { get; set; }
        string SubTitleColor { get; set; }
        string SubTitleValue { get; set; }
        string SubTitleValueColor { get; set; }
        int Position { get; set; }
        int? HarvestYear { get; set; }
        long? CultureId { get; set; }

        GenericHomeCardEnum Type { get; set; }
    }
}
