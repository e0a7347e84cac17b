using Calnorex.Dorvenia.Model.Entities.Base;
using Calnorex.Dorvenia.Model.Entities.Interfaces.Base;

namespace Calnorex.Dorvenia.Model.Entities
{
    /// <summary>
    /// A price target attached to a contract detail, which can be turned back into an offer target.
    /// </summary>
    public class OperationPriceObjectiveEntity : BaseObjectifEntity
    {
        #region Constructors

        public OperationPriceObjectiveEntity()
        {
        }

        public OperationPriceObjectiveEntity(string contractDetailId, long offerId, IBaseObjectifEntity<long> entity, bool isLastItem) : base(entity.CalnorexId, entity.CompanyId, entity.Label, entity.ExpirationDate, entity.Position, false)
        {
            // OfferId and ContractDetailCalnorexId always receive the same value here.
            OfferId = ContractDetailCalnorexId = offerId;
            ContractDetailId = contractDetailId;
            IsLastItem = isLastItem;
        }

        #endregion Constructors

        #region Properties

        public string ContractDetailId { get; set; }
        public long ContractDetailCalnorexId { get; set; }

        #endregion Properties

        /// <summary>
        /// The converted target keeps its own CalnorexId and takes ContractDetailCalnorexId as its
        /// offer id.
        /// </summary>
        public BaseObjectifEntity ConvertToOfferObjectif(bool isLastItem)
        {
            return new BaseObjectifEntity(ContractDetailCalnorexId, this, isLastItem);
        }
    }
}
