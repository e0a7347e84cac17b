using Calnorex.Dorvenia.Model.DTOs.Down;
using Calnorex.Dorvenia.Model.Entities.Interfaces;
using SQLite;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Calnorex.Dorvenia.Model.Entities
{
    /// <summary>
    /// Represents the cultureOffer item entity.
    /// </summary>
    public class CultureOfferItemEntity : BaseEntity<long>, ICultureOfferItemEntity
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="T:Calnorex.Dorvenia.Model.Entities.CultureOfferItemEntity" /> class.
        /// </summary>
        public CultureOfferItemEntity() : base() { }

        /// <summary>
        /// Initializes a new instance of the <see cref="T:Calnorex.Dorvenia.Model.Entities.CultureOfferItemEntity" /> class.
        /// </summary>
        /// <param name="id">The identifier.</param>
        /// <param name="typeId">The type identifier.</param>
        /// <param name="title">The title.</param>
        /// <param name="quantity">The quantity.</param>
        /// <param name="price">The price.</param>
        /// <param name="comments">The comments.</param>
        /// <param name="position">The position.</param>
        /// <param name="expirationDate">The expiration date.</param>
        /// <param name="updatedAt">The date of the last update from server.</param>
        /// <param name="toDelete">if set to <c>true</c>, delete the culture group to the local database.</param>
        /// <param name="actionIds">The action ids.</param>
        private CultureOfferItemEntity(long id, long typeId, string title, string quantity, string price, string alert, string comments
            , int position, DateTime? expirationDate, DateTime updatedAt, bool toDelete, IEnumerable<long> actionIds
            , IEnumerable<long> offercompanyIds, long? companyId)
        : base(id)
        {
            // Collection inputs are flattened into comma-separated columns because SQLite-net
            // stores only scalar properties.
            TypeId = typeId;
            Title = title;
            Quantity = quantity;
            Price = price;
            Alert = alert;
            Comments = comments;
            Position = position;
            ExpirationDate = expirationDate;
            UpdatedAt = updatedAt;
            ToDelete = toDelete;
            Actions = actionIds != null && actionIds.Any() ? string.Join(",", actionIds) : string.Empty;
            CompanyId = companyId;
            // With no offer companies given, the column falls back to the item's own company id,
            // e.g. company 12 gives "12"; if companyId is also null the result is an empty string.
            OfferCompanyIds = offercompanyIds != null && offercompanyIds.Any() ? string.Join(",", offercompanyIds) : $"{companyId}";
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="T:Calnorex.Dorvenia.Model.Entities.CultureOfferItemEntity" /> class.
        /// </summary>
        /// <param name="groupId">The group identifier.</param>
        /// <param name="harvestYear">The harvest year.</param>
        /// <param name="entity">The culture offer item entity.</param>
        /// <param name="objectifs">The objectifs.</param>
        public CultureOfferItemEntity(string groupId, int harvestYear, ICultureOfferItemEntity entity, IEnumerable<OfferObjectifDownDto> objectifs)
         : this(entity.CalnorexId, entity.TypeId, entity.Title, entity.Quantity, entity.Price, entity.Alert, entity.Comments
               , entity.Position, entity.ExpirationDate, entity.UpdatedAt, entity.ToDelete, entity.ActionIds, entity.OfferCompanies, entity.CompanyId)
        {
            // GroupId and HarvestYear are set only by this public constructor.
            GroupId = groupId;
            HarvestYear = harvestYear;
            Objectifs = objectifs;
        }

        /// <summary>
        /// Gets the type identifier.
        /// </summary>
        public long TypeId { get; set; }

        /// <summary>
        /// Gets the title.
        /// </summary>
        public string Title { get; set; }

        /// <summary>
        /// Gets the quantity.
        /// </summary>
        public string Quantity { get; set; }

        /// <summary>
        /// Gets the price.
        /// </summary>
        public string Price { get; set; }

        /// <summary>
        /// Gets the alert.
        /// </summary>
        public string Alert { get; set; }

        /// <summary>
        /// Gets the comments.
        /// </summary>
        public string Comments { get; set; }

        /// <summary>
        /// Gets the position.
        /// </summary>
        public int Position { get; set; }

        /// <summary>
        /// Gets the cultureOffer harvest year.
        /// </summary>
        public int HarvestYear { get; set; }

        /// <summary>
        /// Gets the expiration date.
        /// </summary>
        public DateTime? ExpirationDate { get; set; }

        /// <summary>
        /// Gets the update date.
        /// </summary>
        public DateTime UpdatedAt { get; set; }

        /// <summary>
        /// Gets the to delete.
        /// </summary>
        public bool ToDelete { get; set; }

        /// <summary>
        /// Gets the identifier of the group.
        /// </summary>
        public string GroupId { get; set; }

        /// <summary>
        /// Gets the actions.
        /// </summary>
        public string Actions { get; set; }

        /// <summary>
        /// Gets the offerCompanies.
        /// </summary>
        public string OfferCompanyIds { get; set; }

        /// <summary>
        /// Gets the companyId.
        /// </summary>
        public long? CompanyId { get; set; }

        /// <summary>
        /// Gets the offer company ids.
        /// </summary>
        [Ignore]
        public IEnumerable<long> OfferCompanies
        {
            // Null or empty reads back as null; entries that are not whole numbers make long.Parse
            // throw.
            get => !string.IsNullOrEmpty(OfferCompanyIds)
                ? OfferCompanyIds?.Split(',').Select(long.Parse).ToArray()
                : null;
            // Unlike the constructor, the setter has no fallback to CompanyId: null or empty input
            // stores an empty string.
            set => OfferCompanyIds = value != null && value.Any() ? string.Join(",", value) : string.Empty;
        }

        /// <summary>
        /// Gets the action ids.
        /// </summary>
        [Ignore]
        public IEnumerable<long> ActionIds
        {
            // Empty Actions reads back as null, not as an empty sequence.
            get => !string.IsNullOrEmpty(Actions)
                ? Actions?.Split(',').Select(long.Parse).ToArray()
                : null;
            set => Actions = value != null && value.Any() ? string.Join(",", value) : string.Empty;
        }

        /// <summary>
        /// Gets the objectifs.
        /// </summary>
        [Ignore]
        public IEnumerable<OfferObjectifDownDto> Objectifs { get; set; }
    }
}
