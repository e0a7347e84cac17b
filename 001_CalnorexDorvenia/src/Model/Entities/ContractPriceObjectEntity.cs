using Calnorex.Dorvenia.Model.Entities.Base;
using Calnorex.Dorvenia.Model.Entities.Interfaces.Base;

namespace Calnorex.Dorvenia.Model.Entities
{
    /// <summary>
    /// Represents the contract price objective entity.
    /// </summary>
    public class ContractPriceObjectEntity : BaseObjectifEntity
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="T:Calnorex.Dorvenia.Model.Entities.ContractPriceObjectEntity" /> class.
        /// </summary>
        public ContractPriceObjectEntity() { }

        /// <summary>
        /// Initializes a new instance of the <see cref="T:Calnorex.Dorvenia.Model.Entities.ContractPriceObjectEntity" /> class.
        /// </summary>
        /// <param name="contractDetailId">The contract detail identifier.</param>
        /// <param name="entity">The entity.</param>
        public ContractPriceObjectEntity(string contractDetailId, long offerId, IBaseObjectifEntity<long> entity, bool isLastItem)
            : base(entity.CalnorexId, entity.CompanyId, entity.Label, entity.ExpirationDate, entity.Position, false)
        {
            // The offer id is written to both OfferId and ContractDetailCalnorexId, so the two
            // always hold the same value after this constructor.
            OfferId = ContractDetailCalnorexId = offerId;
            ContractDetailId = contractDetailId;
            IsLastItem = isLastItem;
        }

        /// <summary>
        /// Gets the detail identifier.
        /// </summary>
        public string ContractDetailId { get; set; }

        /// <summary>
        /// Gets the calnorex identifier of the contract detail.
        /// </summary>
        public long ContractDetailCalnorexId { get; set; }

        /// <summary>
        /// Gets the entity converted to a BaseObjectifEntity.
        /// </summary>
        /// <returns>A base offer objectif.</returns>
        public BaseObjectifEntity ConvertToOfferObjectif(bool isLastItem) => new BaseObjectifEntity(ContractDetailCalnorexId, this, isLastItem);
    }
}
