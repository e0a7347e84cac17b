using Calnorex.Dorvenia.Commons.Enums;
using Calnorex.Dorvenia.Model.Entities.Interfaces;
using SQLite;
using System;
using System.Collections.Generic;

namespace Calnorex.Dorvenia.Model.Entities
{
    /// <summary>
    /// Represents the card entity.
    /// </summary>
    /// <seealso cref="ICardEntity" />
    public class HomeCardEntity : BaseEntity<long>, ICardEntity
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="HomeCardEntity"/> class.
        /// </summary>
        public HomeCardEntity() : base() { }

        /// <summary>
        /// Initializes a new instance of the <see cref="HomeCardEntity"/> class.
        /// </summary>
        /// <param name="entityId">The card identifier.</param>
        /// <param name="imageId">The image identifier.</param>
        /// <param name="title">The title.</param>
        /// <param name="typeId">The type identifier.</param>
        /// <param name="type">The type.</param>
        /// <param name="description">The description.</param>
        /// <param name="position">The position.</param>
        /// <param name="expirationDate">The expiration date.</param>
        /// <param name="date">The date.</param>
        /// <param name="link">The link.</param>
        /// <param name="toDelete">if set to true to delete the card.</param>
        /// <param name="recolte">The harvest year.</param>
        private HomeCardEntity(long entityId, long? imageId, string title, long typeId, CardTypeEnum type
            , string description, int position, DateTime expirationDate, DateTime date, string link, bool toDelete, int? recolte)
        : base(entityId)
        {
            // HarvestYear takes the recolte argument and may be null.
            ImageId = imageId;
            Title = title;
            TypeId = typeId;
            Type = type;
            Description = description;
            Position = position;
            ExpirationDate = expirationDate;
            Date = date;
            Link = link;
            ToDelete = toDelete;
            HarvestYear = recolte;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="HomeCardEntity"/> class.
        /// </summary>
        /// <param name="entity">The card entity.</param>
        /// <param name="items">The card items.</param>
        public HomeCardEntity(ICardEntity entity, IEnumerable<CardItemEntity> items)
        : this(entity.CalnorexId, entity.ImageId, entity.Title, entity.TypeId, entity.Type, entity.Description, entity.Position
              , entity.ExpirationDate, entity.Date, entity.Link, entity.ToDelete, entity.HarvestYear)
        {
            Items = items;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="HomeCardEntity"/> class.
        /// </summary>
        /// <param name="entity">The card entity.</param>
        /// <param name="items">The card items.</param>
        /// <param name="updatedAt">The updagted date.</param>
        public HomeCardEntity(ICardEntity entity, IEnumerable<CardItemEntity> items, DateTime? updatedAt)
          : this(entity.CalnorexId, entity.ImageId, entity.Title, entity.TypeId, entity.Type, entity.Description, entity.Position
                , entity.ExpirationDate, entity.Date, entity.Link, entity.ToDelete, entity.HarvestYear)
        {
            // Unlike the two-argument overload, this one also sets UpdatedAt, which may be null.
            Items = items;
            UpdatedAt = updatedAt;
        }

        /// <summary>
        /// Gets the image identifier.
        /// </summary>
        public long? ImageId { get; set; }

        /// <summary>
        /// Gets the title.
        /// </summary>
        public string Title { get; set; }

        /// <summary>
        /// Gets the type identifier.
        /// </summary>
        public long TypeId { get; set; }

        /// <summary>
        /// Gets the type.
        /// </summary>
        public CardTypeEnum Type { get; set; }

        /// <summary>
        /// Gets the description.
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// Gets the position.
        /// </summary>
        public int Position { get; set; }

        /// <summary>
        /// Gets the expiration date.
        /// </summary>
        public DateTime ExpirationDate { get; set; }

        /// <summary>
        /// Gets the date.
        /// </summary>
        public DateTime Date { get; set; }

        /// <summary>
        /// Gets the link.
        /// </summary>
        public string Link { get; set; }

        /// <summary>
        /// Gets the to delete value.
        /// </summary>
        public bool ToDelete { get; set; }

        /// <summary>
        /// Gets the harvestYear.
        /// </summary>
        public int? HarvestYear { get; set; }

        /// <summary>
        /// Gets or sets the updated date.
        /// </summary>
        public DateTime? UpdatedAt { get; set; }

        /// <summary>
        /// Gets the card items.
        /// </summary>
        [Ignore]
        public IEnumerable<CardItemEntity> Items { get; set; }
    }
}
