using Calnorex.Dorvenia.Model.DTOs.Down;
using Calnorex.Dorvenia.Model.Entities.Interfaces;
using SQLite;
using System.Collections.Generic;

namespace Calnorex.Dorvenia.Model.Entities
{
    /// <summary>
    /// Represents the cultureOffer group entity.
    /// </summary>
    public class CultureOfferGroupEntity : BaseEntity<string>, ICultureOfferGroupEntity
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="T:Calnorex.Dorvenia.Model.Entities.CultureOfferGroupEntity" /> class.
        /// </summary>
        public CultureOfferGroupEntity() : base() { }

        /// <summary>
        /// Initializes a new instance of the <see cref="T:Calnorex.Dorvenia.Model.Entities.CultureOfferGroupEntity" /> class.
        /// </summary>
        /// <param name="title">The title.</param>
        /// <param name="description">The description.</param>
        /// <param name="typeId">The type identifier.</param>
        /// <param name="position">The position.</param>
        /// <param name="toDelete">if set to <c>true</c>, delete the culture group to the local database.</param>
        /// <param name="isReduced">if set to <c>true</c>, is closed.</param>
        /// <param name="offerId">The offer identifier.</param>
        private CultureOfferGroupEntity(string title, string description, long typeId, int position, bool toDelete, bool isReduced, string offerId, int harvestYear)
        : base($"{offerId}_{title}")
        {
            // The key is "{offerId}_{title}", so two groups with the same title in one offer share
            // a key, and changing a title produces a new key.
            Title = title;
            Description = description;
            TypeId = typeId;
            Position = position;
            ToDelete = toDelete;
            IsCollapsed = isReduced;
            OfferId = offerId;
            HarvestYear = harvestYear;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="T:Calnorex.Dorvenia.Model.Entities.CultureOfferGroupEntity" /> class.
        /// </summary>
        /// <param name="offerId">The offer identifier.</param>
        /// <param name="entity">The culture offer group entity.</param>
        /// <param name="items">The offer items.</param>
        public CultureOfferGroupEntity(string offerId, int harvestYear, ICultureOfferGroupEntity entity, IEnumerable<CultureOfferItemDownDto> items)
        : this(entity.Title, entity.Description, entity.TypeId, entity.Position, entity.ToDelete, entity.IsCollapsed, offerId, harvestYear)
        {
            // Items is marked Ignore and is not persisted; it only carries the incoming items
            // alongside the group.
            Items = items;
        }

        /// <summary>
        /// Gets the title.
        /// </summary>
        public string Title { get; set; }

        /// <summary>
        /// Gets the description.
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// Gets the type identifier.
        /// </summary>
        public long TypeId { get; set; }

        /// <summary>
        /// Gets the cultureOffer harvest year.
        /// </summary>
        public int HarvestYear { get; set; }

        /// <summary>
        /// Gets the position.
        /// </summary>
        public int Position { get; set; }

        /// <summary>
        /// Gets the to delete.
        /// </summary>
        public bool ToDelete { get; set; }

        /// <summary>
        /// Gets a value indicating whether this group is collapsed.
        /// </summary>
        public bool IsCollapsed { get; set; }

        /// <summary>
        /// Gets the offer identifier.
        /// </summary>
        public string OfferId { get; set; }

        /// <summary>
        /// Gets the offer items.
        /// </summary>
        [Ignore]
        public IEnumerable<CultureOfferItemDownDto> Items { get; set; }
    }
}
