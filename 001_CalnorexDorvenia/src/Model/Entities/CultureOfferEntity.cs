using Calnorex.Dorvenia.Model.Entities.Interfaces;
using SQLite;
using System.Collections.Generic;

namespace Calnorex.Dorvenia.Model.Entities
{
    /// <summary>
    /// Represents the culture offer entity.
    /// </summary>
    public class CultureOfferEntity : BaseEntity<long>, ICultureOfferEntity
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="T:Calnorex.Dorvenia.Model.Entities.CultureOfferEntity" /> class.
        /// </summary>
        public CultureOfferEntity() : base() { }

        /// <summary>
        /// Initializes a new instance of the <see cref="T:Calnorex.Dorvenia.Model.Entities.CultureOfferEntity" /> class.
        /// </summary>
        /// <param name="id">The identifier.</param>
        /// <param name="direction">The culture offer direction.</param>
        /// <param name="position">The position.</param>
        /// <param name="title">The title.</param>
        /// <param name="description">The description.</param>
        /// <param name="toDelete">if set to <c>true</c>, delete the culture offer to the local database.</param>
        public CultureOfferEntity(long id, string direction, int harvestYear, int position, string title, string description, bool toDelete, string offerMessage)
            : base(id, $"{direction}_{id}")
        {
            // The base key is built from the direction and the server id, e.g. direction "buy" and
            // id 9 give "buy_9", so the same id under two directions makes two rows.
            Direction = direction;
            HarvestYear = harvestYear;
            Position = position;
            Title = title;
            Description = description;
            ToDelete = toDelete;
            OfferMessage = offerMessage;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="T:Calnorex.Dorvenia.Model.Entities.CultureOfferEntity" /> class.
        /// </summary>
        /// <param name="offerId">The offer identifier.</param>
        /// <param name="entity">The culture offer entity.</param>
        /// <param name="groups">The culture offer groups.</param>
        /// <param name="isDirectionVisible">Whether the direction is visible.</param>
        public CultureOfferEntity(string offerId, ICultureOfferEntity entity, IEnumerable<ICultureOfferGroupEntity> groups, bool? isDirectionVisible = null)
        : this(entity.CalnorexId, entity.Direction, entity.HarvestYear, entity.Position, entity.Title, entity.Description, entity.ToDelete, entity.OfferMessage)
        {
            // IsDirectionVisible stays null when not passed, which is distinct from false.
            OfferId = offerId;
            Groups = groups;
            IsDirectionVisible = isDirectionVisible;
        }

        /// <summary>
        /// Gets the offer identifier.
        /// </summary>
        public string OfferId { get; set; }

        /// <summary>
        /// Gets the culture offer direction.
        /// </summary>
        public string Direction { get; set; }

        /// <summary>
        /// Gets the culture offer harvest year.
        /// </summary>
        public int HarvestYear { get; set; }

        /// <summary>
        /// Gets the position.
        /// </summary>
        public int Position { get; set; }

        /// <summary>
        /// Gets the title.
        /// </summary>
        public string Title { get; set; }

        /// <summary>
        /// Gets the description.
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// Gets the to delete.
        /// </summary>
        public bool ToDelete { get; set; }

        /// <summary>
        /// Gets whether the direction is visible.
        /// </summary>
        public bool? IsDirectionVisible { get; set; }

        /// <summary>
        /// Gets the offer message.
        /// </summary>
        public string OfferMessage { get; set; }

        /// <summary>
        /// Gets the groups.
        /// </summary>
        [Ignore]
        public IEnumerable<ICultureOfferGroupEntity> Groups { get; set; }
    }
}
