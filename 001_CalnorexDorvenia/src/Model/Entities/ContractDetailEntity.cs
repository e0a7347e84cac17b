using Calnorex.Dorvenia.Model.Entities.Interfaces;
using Calnorex.Dorvenia.Model.DTOs.Down;
using SQLite;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Calnorex.Dorvenia.Model.Entities
{
    /// <summary>
    /// Represents the contract detail entity.
    /// </summary>
    public class ContractDetailEntity : BaseEntity<long>, IContractDetailEntity
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="T:Calnorex.Dorvenia.Model.Entities.ContractDetailEntity" /> class.
        /// </summary>
        public ContractDetailEntity() { }

        /// <summary>
        /// Initializes a new instance of the <see cref="T:Calnorex.Dorvenia.Model.Entities.ContractDetailEntity" /> class.
        /// </summary>
        /// <param name="entityId">The identifier.</param>
        /// <param name="typeId">The type identifier.</param>
        /// <param name="title">The title.</param>
        /// <param name="quantity">The quantity.</param>
        /// <param name="price">The price.</param>
        /// <param name="alert">The alert.</param>
        /// <param name="comment">The comment</param>
        /// <param name="order">The order.</param>
        /// <param name="updatedAt">The date of the last update from server.</param>
        /// <param name="actionIds">The action ids.</param>
        private ContractDetailEntity(long entityId, long typeId, long companyId, string title, string quantity, string price, string alert, string comment
            , int order, string expirationDate, DateTime updatedAt, bool toDelete, IEnumerable<long> actionIds, IEnumerable<long> contractCompanies)
            : base(entityId)
        {
            // The private constructor is the single place where every stored column is assigned;
            // the public constructor adds ContractId and PriceObjectives after it runs.
            TypeId = typeId;
            CompanyId = companyId;
            Title = title;
            Quantity = quantity;
            Price = price;
            Alert = alert;
            Comment = comment;
            Position = order;
            ExpirationDate = expirationDate;
            UpdatedAt = updatedAt;
            ToDelete = toDelete;
            // Action ids are stored as one comma-separated column because SQLite-net ignores the
            // collection; null or empty input gives an empty string, e.g. { 3, 7 } becomes "3,7".
            Actions = actionIds != null && actionIds.Any() ? string.Join(",", actionIds) : string.Empty;
            // ContractCompanies is marked Ignore; its setter stores the ids in ContractCompanyIds
            // as one comma-separated column, in the same way as Actions.
            ContractCompanies = contractCompanies;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="T:Calnorex.Dorvenia.Model.Entities.ContractDetailEntity" /> class.
        /// </summary>
        /// <param name="entity">The contract detail entity.</param>
        private ContractDetailEntity(IContractDetailEntity entity) : this(entity.CalnorexId, entity.TypeId, entity.CompanyId, entity.Title, entity.Quantity, entity.Price, entity.Alert, entity.Comment
            , entity.Position, entity.ExpirationDate, entity.UpdatedAt, entity.ToDelete, entity.ActionIds, entity.ContractCompanies)
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="T:Calnorex.Dorvenia.Model.Entities.ContractDetailEntity" /> class.
        /// </summary>
        /// <param name="entity">The contract detail entity.</param>
        /// <param name="contractId">The contract identifier.</param>
        /// <param name="priceObjectives">The price objectives.</param>
        public ContractDetailEntity(IContractDetailEntity entity, string contractId, IEnumerable<ContractPriceObjectiveDownDto> priceObjectives)
            : this(entity.CalnorexId, entity.TypeId, entity.CompanyId, entity.Title, entity.Quantity, entity.Price, entity.Alert, entity.Comment
                , entity.Position, entity.ExpirationDate, entity.UpdatedAt, entity.ToDelete, entity.ActionIds, entity.ContractCompanies)
        {
            // ContractId and PriceObjectives are set only by this constructor; the private
            // constructors leave them unset. The row takes its contract's id, which the bottom-sheet
            // lookups and the price objectives use as the detail id.
            Id = contractId;
            ContractId = contractId;
            PriceObjectives = priceObjectives;
        }

        public long TypeId { get; set; }

        public long CompanyId { get; set; }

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
        /// Gets the comment
        /// </summary>
        public string Comment { get; set; }

        /// <summary>
        /// Gets the position.
        /// </summary>
        public int Position { get; set; }

        /// <summary>
        /// Gets the expiration date.
        /// </summary>
        public string ExpirationDate { get; set; }

        /// <summary>
        /// Gets the update at date.
        /// </summary>
        public DateTime UpdatedAt { get; set; }

        /// <summary>
        /// Gets the to delete value.
        /// </summary>
        public bool ToDelete { get; set; }

        /// <summary>
        /// Gets the identifier of the contract.
        /// </summary>
        public string ContractId { get; set; }

        /// <summary>
        /// Gets the actions.
        /// </summary>
        public string Actions { get; set; }

        /// <summary>
        /// Gets the contract company ids.
        /// </summary>
        public string ContractCompanyIds { get; set; }

        /// <summary>
        /// Gets the contract companies.
        /// </summary>
        [Ignore]
        public IEnumerable<long> ContractCompanies
        {
            get => !string.IsNullOrEmpty(ContractCompanyIds)
                ? ContractCompanyIds.Split(',').Select(long.Parse).ToArray()
                : null;
            set => ContractCompanyIds = value != null && value.Any() ? string.Join(",", value) : string.Empty;
        }

        /// <summary>
        /// Gets the action ids.
        /// </summary>
        [Ignore]
        public IEnumerable<long> ActionIds
        {
            // An empty or null Actions string reads back as null, not as an empty sequence, so
            // callers must check for null; any entry that is not a whole number makes long.Parse
            // throw.
            get => !string.IsNullOrEmpty(Actions)
                ? Actions?.Split(',').Select(long.Parse).ToArray()
                : null;
            // The setter mirrors the constructor, so "3,7" round-trips to { 3, 7 } and an empty
            // input is stored as an empty string.
            set => Actions = value != null && value.Any() ? string.Join(",", value) : string.Empty;
        }

        /// <summary>
        /// Gets the price objectives.
        /// </summary>
        [Ignore]
        public IEnumerable<ContractPriceObjectiveDownDto> PriceObjectives { get; set; }

        /// <summary>
        /// Gets the price objective entities.
        /// </summary>
        [Ignore]
        public IEnumerable<ContractPriceObjectEntity> PriceObjectiveEntities { get; set; }
    }
}
