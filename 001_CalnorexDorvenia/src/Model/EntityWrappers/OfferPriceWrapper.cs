/*
 * Wraps an OfferPriceEntity for price entry, keeping notifying copies of its min/max bounds and a
 * formatted label built from them. Each set of BasePriceMini or BasePriceMaxi rebuilds
 * FormattedMinMaxPrice. Setting FinalPrice parses it into ConvertedFinalPrice. The constructor
 * seeds the bounds from the entity and fills the quantity placeholder with 0.
 * OfferDetailsWrapper.Calculate then overwrites FinalPrice, FinalCalculatedPrice, the bounds and
 * the label as option values and quantity change.
 */
using Calnorex.Dorvenia.Model.Entities;
using ReactiveUI;
using System.Globalization;

namespace Calnorex.Dorvenia.Model.EntityWrappers
{
    public class OfferPriceWrapper : ReactiveObject
    {
        private string _finalPrice;
        private double? _basePriceMini;
        private double? _basePriceMaxi;
        private string _formattedFinalePriceLabel;
        private string _formattedMaxPrice;
        private bool _isFinalPriceMissing;

        public OfferPriceWrapper(OfferPriceEntity entity)
        {
            this.Entity = entity;
            // Setting Mini first rebuilds the label while the wrapper's Maxi is still unset. The
            // label is only correct after the next line rebuilds it again with both bounds.
            this.BasePriceMini = entity.BasePriceMini;
            this.BasePriceMaxi = entity.BasePriceMaxi;
            // "%QTE%" stands for a quantity, shown as 0 until Calculate replaces it with the
            // entered quantity scaled by Percent.
            this.FormattedFinalePriceLabel = this.Entity.FinalePriceLabel.Replace("%QTE%", "0");
            this.IsFinalPriceMissing = false;
        }
        public OfferPriceEntity Entity { get; set; }

        public double FinalCalculatedPrice { get; set; }

        public string FinalPrice
        {
            get => this._finalPrice;
            set
            {
                this.RaiseAndSetIfChanged(ref this._finalPrice, value, nameof(FinalPrice));
                // A comma is read as the decimal separator, so "12,5" becomes 12.5 whatever the
                // culture. An empty or unparsable text leaves ConvertedFinalPrice at its previous
                // value.
                if (!string.IsNullOrEmpty(this._finalPrice) && double.TryParse(this._finalPrice.Replace(",", "."), NumberStyles.Float, CultureInfo.InvariantCulture, out double val))
                    this.ConvertedFinalPrice = val;
            }
        }

        public double ConvertedFinalPrice { get; set; }

        public double? BasePriceMini
        {
            get => this._basePriceMini;
            set
            {
                this.RaiseAndSetIfChanged(ref this._basePriceMini, value, nameof(BasePriceMini));
                // The label is rebuilt on every assignment, so it follows option-adjusted bounds
                // set by Calculate.
                this.FormattedMinMaxPrice = this.GetFormattedMinMaxPrice();
            }
        }

        public double? BasePriceMaxi
        {
            get => this._basePriceMaxi;
            set
            {
                this.RaiseAndSetIfChanged(ref this._basePriceMaxi, value, nameof(BasePriceMaxi));
                this.FormattedMinMaxPrice = this.GetFormattedMinMaxPrice();
            }
        }

        public string FormattedFinalePriceLabel
        {
            get => this._formattedFinalePriceLabel;
            set => this.RaiseAndSetIfChanged(ref this._formattedFinalePriceLabel, value, nameof(FormattedFinalePriceLabel));
        }

        public string FormattedMinMaxPrice
        {
            get => this._formattedMaxPrice;
            set => this.RaiseAndSetIfChanged(ref this._formattedMaxPrice, value, nameof(FormattedMinMaxPrice));
        }

        public bool IsFinalPriceMissing
        {
            get => this._isFinalPriceMissing;
            set => this.RaiseAndSetIfChanged(ref this._isFinalPriceMissing, value, nameof(IsFinalPriceMissing));
        }

        /// <summary>
        /// Retourne si le champs peut-être édité.
        /// </summary>
        public bool IsFinalPriceEnabled => !(this.Entity.BasePrice != null && this.Entity.BasePriceMini != null && this.Entity.BasePriceMaxi != null && this.Entity.BasePriceMini == this.Entity.BasePrice && this.Entity.BasePriceMaxi == this.Entity.BasePrice);

        /// <summary>
        /// Retourne si la zone de saisie de prix doit être affichée.
        /// </summary>
        public bool IsFinalPriceEntryVisible => this.Entity.BasePrice != null;

        /// <summary>
        /// Retourne le prix min/max sous la forme d'un libellé.
        /// </summary>
        /// <returns>Le libellé formaté.</returns>
        private string GetFormattedMinMaxPrice()
        {
            string formattedText = string.Empty;
            // Without a base price the label stays empty, even if the entity carries min or max
            // bounds.
            if (this.Entity.BasePrice.HasValue)
            {
                // The entity decides whether a bound exists, but the wrapper's current value is
                // printed. With an entity minimum of 100 and options worth 5, this shows "Min :
                // 105€/T".
                if (this.Entity.BasePriceMini.HasValue)
                    formattedText += string.Format("Min : {0}€/T", this._basePriceMini);

                if (this.Entity.BasePriceMaxi.HasValue)
                    formattedText += string.Format("{0}Max : {1}€/T", string.IsNullOrEmpty(formattedText) ? string.Empty : "\n", this._basePriceMaxi);
            }

            return formattedText;
        }
    }
}
