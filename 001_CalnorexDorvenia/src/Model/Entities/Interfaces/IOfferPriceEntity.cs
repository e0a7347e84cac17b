using PageUpX.Core.Entities;

namespace Calnorex.Dorvenia.Model.Entities.Interfaces
{
    /// <summary>
    /// Price breakdown for the offer with id CalnorexOfferId. Each amount comes with its display
    /// label.
    /// </summary>
    public interface IOfferPriceEntity : IBaseEntity<string>, IPuxEntity<string>
    {
        long CalnorexOfferId { get; set; }
        string PriceLabel { get; set; }
        double? Percent { get; set; }
        string BasePriceLabel { get; set; }
        double? BasePrice { get; set; }
        double? BasePriceMini { get; set; }
        double? BasePriceMaxi { get; set; }
        string FinalePriceLabel { get; set; }
        string VariationPriceLabel { get; set; }
        double? VariationPrice { get; set; }
        string PriceLabelComplement { get; set; }
        int Position { get; set; }
    }
}
