/*
 * Stores one price line of an offer, keyed by the offer id and the price label. The public
 * constructor copies every field of an IOfferPriceEntity through the private one and then records
 * the parent offer id. The default constructor leaves that parent id at 0.
 */
using Calnorex.Dorvenia.Model.Entities.Interfaces;
using System;

namespace Calnorex.Dorvenia.Model.Entities
{
    public class OfferPriceEntity : BaseEntity<string>, IOfferPriceEntity
    {
        #region Constructors

        public OfferPriceEntity()
        {
        }

        /// <summary>
        /// The key joins the offer id and the label, so offer 42 with label "Base" gives "42_Base";
        /// two lines of the same offer with the same label get the same key.
        /// </summary>
        private OfferPriceEntity(long calnorexOfferId, string priceLabel, double? percent, string basePriceLabel, double? basePrice, double? basePriceMini, double? basePriceMaxi, string finalePriceLabel, string variationPriceLabel, double? variationPrice, string priceLabelComplement, int position) : base($"{calnorexOfferId}_{priceLabel}")
        {
            CalnorexOfferId = calnorexOfferId;
            PriceLabel = priceLabel;
            Percent = percent;
            // Surrounding whitespace is trimmed, so " Base " is stored as "Base"; a null label
            // stays null because of the null-conditional call.
            BasePriceLabel = basePriceLabel?.Trim();
            BasePrice = basePrice;
            BasePriceMini = basePriceMini;
            BasePriceMaxi = basePriceMaxi;
            FinalePriceLabel = finalePriceLabel;
            VariationPriceLabel = variationPriceLabel;
            VariationPrice = variationPrice;
            PriceLabelComplement = priceLabelComplement;
            Position = position;
        }

        /// <summary>
        /// CalnorexOfferId comes from the source entity, while the parent offer id is supplied
        /// separately so that nested offers can point back to the enclosing offer.
        /// </summary>
        public OfferPriceEntity(long calnorexParentOfferId, IOfferPriceEntity entity) : this(entity.CalnorexOfferId, entity.PriceLabel, entity.Percent, entity.BasePriceLabel, entity.BasePrice, entity.BasePriceMini, entity.BasePriceMaxi, entity.FinalePriceLabel, entity.VariationPriceLabel, entity.VariationPrice, entity.PriceLabelComplement, entity.Position)
        {
            CalnorexParentOfferId = calnorexParentOfferId;
        }

        #endregion Constructors

        #region Properties

        public long CalnorexOfferId { get; set; }

        /// <summary>
        /// The key is built from CalnorexOfferId, not from this parent id, so lines copied under
        /// different parents with the same offer id and label share a key.
        /// </summary>
        public long CalnorexParentOfferId { get; set; }

        public string PriceLabel { get; set; }

        public double? Percent { get; set; }

        public string BasePriceLabel { get; set; }

        public double? BasePrice { get; set; }

        public double? BasePriceMini { get; set; }

        public double? BasePriceMaxi { get; set; }

        public string FinalePriceLabel { get; set; }

        public string VariationPriceLabel { get; set; }

        public double? VariationPrice { get; set; }

        public string PriceLabelComplement { get; set; }

        public int Position { get; set; }

        #endregion Properties
    }
}
