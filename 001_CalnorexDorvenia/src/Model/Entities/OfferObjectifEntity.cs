/*
 * Offer-side objective built on the shared base objective class, either from raw fields or from
 * another objective plus the owning offer id.
 */
using Calnorex.Dorvenia.Model.Entities.Base;
using Calnorex.Dorvenia.Model.Entities.Interfaces.Base;
using System;

namespace Calnorex.Dorvenia.Model.Entities
{
    public class OfferObjectifEntity : BaseObjectifEntity
    {
        #region Constructors

        public OfferObjectifEntity()
        {
        }

        public OfferObjectifEntity(long calnorexId, long companyId, string label, DateTime? expirationDate, int position, bool isLastItem = false) : base(calnorexId, companyId, label, expirationDate, position, isLastItem)
        {
        }

        /// <summary>
        /// The chained call passes false for isLastItem, then the body overwrites IsLastItem with
        /// the argument, so the argument's value is what remains.
        /// </summary>
        public OfferObjectifEntity(long offerId, IBaseObjectifEntity<long> entity, bool isLastItem) : this(entity.CalnorexId, entity.CompanyId, entity.Label, entity.ExpirationDate, entity.Position, false)
        {
            OfferId = offerId;
            IsLastItem = isLastItem;
        }

        #endregion Constructors
    }
}
